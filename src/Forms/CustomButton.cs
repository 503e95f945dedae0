/*
 * A button with a transparent background and border, dark grey text, square corners and a height
 * of 44.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class CustomButton : Button
    {
        public bool Underline { get; set; }

        public CustomButton()
        {
            BackgroundColor = Color.Transparent;
            TextColor = Color.FromHex("#333333");
            BackgroundColor = Color.Transparent;
            BorderRadius = 0;
            BorderColor = Color.Transparent;
            HeightRequest = 44;
        }
    }
}
