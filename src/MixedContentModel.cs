using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// One block of a message's mixed content, parsed from server data: a localized text (value is its key,
/// with optional parameters) or an image (value is the image's short code).
/// </summary>
public class MixedContentModel
{
    public enum MixedContentType
    {
        LocalizedText,
        Image
    }

    public MixedContentType type;
    public string value;
    public bool includesParams;
    public object[] parameters;

    public MixedContentModel(GSData data)
    {
        // Anything but "image" is shown as text.
        type = data.GetString("type") == "image" ? MixedContentType.Image : MixedContentType.LocalizedText;
        value = data.GetString("value");

        List<object> list = data.ContainsKey("params") ? data.GetObjectList("params") : null;
        includesParams = list != null && list.Count > 0;
        parameters = includesParams ? list.ToArray() : new object[0];
    }
}
