namespace QUAVIREX.Shared.Controls
{
    /// <summary> How to place an annotation (standard mode). </summary>
    public class AnnotationInfoDlg : InfoMessageDlg
    {
        public AnnotationInfoDlg()
            : base("Annotations", "Click on the image to place the annotation, or click and drag to size it. Click an annotation to select it: drag it or its handles to move or resize it, and use its properties window or right-click menu to edit, copy or delete it.")
        {
        }
    }
}
