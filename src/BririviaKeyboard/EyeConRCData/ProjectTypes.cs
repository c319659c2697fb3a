/*
 * Two enums: project kinds Slideshow or Desktop, and slide-change triggers Time or Key.
 */
namespace Bririvia.Keyboard.EyeConRCData
{
    public enum ProjectTypes
    {
        Slideshow,
        Desktop
    }

    public enum SlideChangeTypes
    {
        Time,
        Key
    }
}
