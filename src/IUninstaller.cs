/*
 * Declares uninstalling a content item, reporting success through a bool callback.
 */
using System;
using alter.learning;

public interface IUninstaller
{
    void UninstallGame(Content content, Action<bool> result);
}
