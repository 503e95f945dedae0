/*
 * Contract for scaling encoded image bytes to a target width and height, returning new bytes.
 */
namespace QUABETO.Recruitment.Core.Helpers
{
	public interface IPhotoResizer
	{
        byte[] ResizeImage(byte[] imageData, float width, float height);
	}
}
