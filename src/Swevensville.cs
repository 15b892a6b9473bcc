using System;
using alter.learning;

/// <summary>
/// The catalogue's Swevensville entry: a Content with the two images of its page.
/// </summary>
[Serializable]
public class Swevensville : Content
{
    public string BackGroundImageUrl;
    public string ImageUrl;
}
