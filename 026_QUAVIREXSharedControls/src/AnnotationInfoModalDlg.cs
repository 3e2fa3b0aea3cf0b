namespace QUAVIREX.Shared.Controls
{
    /// <summary> How to place an annotation (modal application). </summary>
    public class AnnotationInfoModalDlg : InfoMessageDlg
    {
        public AnnotationInfoModalDlg()
            : base("Annotations", "Click on the image to place the annotation, or click and drag to size it. Annotations are saved with the project. Click an annotation to select it: drag it or its handles to move or resize it, and use its properties window or right-click menu to edit, copy or delete it.")
        {
        }
    }
}
