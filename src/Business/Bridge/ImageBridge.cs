/*
 * COM-visible class (AutoDual) that stores the MainForm it is given and declares no members beyond
 * its constructor.
 */
using System.Runtime.InteropServices;
using MPenChartEditor.View.Forms;

namespace MPenChartEditor.Business.Bridge
{
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class ImageBridge
    {
        private MainForm _mainForm;

        public ImageBridge(MainForm mainForm)
        {
            _mainForm = mainForm;
        }
    }
}
