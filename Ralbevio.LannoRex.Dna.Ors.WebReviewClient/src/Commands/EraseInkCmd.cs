/*
 * Switches an active ink session between erasing and drawing. The command is usable only while ink
 * editing is enabled.
 */
namespace Ralbevio.LannoRex.Dna.Ors.WebReviewClient.Commands{using System;

    public class EraseInkCmd : InkSessionCmd
    {
        public override bool CanExecute(object parameter)
        {
            return base.CanExecute(parameter) && InkEditorSettings.IsEnabled;
        }

        protected override void OnExecute(object parameter)
        {
            // The parameter's text must parse as a Boolean, such as "True" or "false". Other text
            // throws FormatException, and a null parameter throws before parsing. True clears
            // StrokeColor, and false restores the reviewer's colour.
            bool active = Boolean.Parse(parameter.ToString());
            if (active)
            {
                InkEditorSettings.StrokeColor = null;
            }
            else
            {
                InkEditorSettings.StrokeColor = ReviewPane.Review.FetchReviewer(ReviewPane.Review.CurrentReviewer).Color;
            }
        }
    }
}
