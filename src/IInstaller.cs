/*
 * Declares installing a game from a zip path, reporting success through a bool callback; content
 * is optional.
 */
using System;
using alter.learning;

public interface IInstaller
{
    void InstallGame(string zipPath,Action<bool> result,Content content=null);
}
