/*
 * Contract for handing a piece of text to a signature pad.
 */
namespace QUABETO.Recruitment.Core.Common
{
    public interface ISignaturePadText
    { 
        void TextPad(string text);
    }
}
