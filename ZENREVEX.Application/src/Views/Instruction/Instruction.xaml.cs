/*
 * Code-behind for a WPF user control whose content is defined in XAML.
 */
using System.Windows.Controls;

namespace ZENREVEX.Application.Views.Instruction
{
    /// <summary>
    /// Instruction.xaml 的交互逻辑
    /// </summary>
    public partial class Instruction : UserControl
    {
        public Instruction()
        {
            // Builds the control's content from its XAML markup; must run before markup elements
            // are used.
            InitializeComponent();
        }
    }
    
}
