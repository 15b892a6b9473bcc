/*
 * Declares finding a content item's executable file, and filling a directory manager with game
 * directory info built from contents and download paths.
 */
using System.Collections.Generic;
using alter.learning;

public interface IPlatformDirectory
{
    string SearchForExecutableFile(Content content);
    void FeedGameDirectoryInfo(List<Content> contents, GameDownloadPathList gameDownloadPaths,
        PlatformDirectoryManager gameDirectoryManager);
}
