using System.Windows.Controls;

namespace BrilaLix.ClientInstaller.Common
{
    /// <summary>
    /// CheckBox whose text wraps: a plain string content would stay on one line and run past the
    /// screen's edge.
    /// </summary>
    public partial class TextWrapCustomCheckBox : CheckBox
    {
        public TextWrapCustomCheckBox()
        {
            InitializeComponent();
        }

        public string CheckBoxText
        {
            get { return mCheckBoxContent.Text; }
            set { mCheckBoxContent.Text = value; }
        }
    }
}
