namespace QUAVIREX.Shared.Controls
{
    /// <summary> How to place an annotation (touch mode). </summary>
    public class AnnotationInfoTouchDlg : InfoMessageDlg
    {
        public AnnotationInfoTouchDlg()
            : base("Annotations", "Touch the image to place the annotation, or touch and drag to size it. Touch an annotation to select it: drag it or its handles to move or resize it, and use the arrow and size buttons of its properties window for fine placement.", true)
        {
        }
    }
}
