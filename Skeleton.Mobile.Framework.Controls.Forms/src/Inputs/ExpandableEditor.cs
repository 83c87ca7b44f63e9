using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Inputs
{
    /// <summary>
    /// Editor that grows with its text, with or without a border.
    /// </summary>
    public class ExpandableEditor : Editor
    {
        public static readonly BindableProperty ShowBorderProperty = BindableProperty.Create(nameof(ShowBorder), typeof(bool), typeof(ExpandableEditor), false);

        public ExpandableEditor()
        {
            AutoSize = EditorAutoSizeOption.TextChanges;
        }

        public bool ShowBorder
        {
            get { return (bool)GetValue(ShowBorderProperty); }
            set { SetValue(ShowBorderProperty, value); }
        }
    }
}
