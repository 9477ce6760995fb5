/*
 * Builds the objective dialog; Minimum closes it with Yes, Maximum with No.
 */
namespace DASY.UI.Optimization
{
    partial class OptimizationObjectiveDialog
    {
        public OptimizationObjectiveDialog()
        {
            this.InitializeComponent();
        }
    }
}
