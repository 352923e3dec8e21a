
namespace SpeciesALRE.UI
{
    /// <summary>
    /// Properties for a picture box as to how it should handle stretching the texture displayed within it.
    /// Stretch will match the image's position and size to the position and size of the picture box, and not introduce
    /// letter- or pillar-boxing.
    /// Zoomable will handle all resizing of the picture, regardless of size or aspect-ratio. 
    /// </summary>
    public enum PictureStretchFormat { Stretch, Zoomable }
}
