using QUAVIREX.Shared.Controls;
using Xunit;

namespace SharedControls.Tests
{
    public class UndoManagerTests
    {
        [Fact]
        public void UndoAndRedo_HandBackTheRecordedState()
        {
            UndoManager undo = new UndoManager();
            object annotation = new object();
            string name = "ROI 1";

            // The rename is recorded with the name it replaces.
            undo.Do(new ObjectAction("Rename", annotation, ObjectAction.ObjectActionType.RenameAnnotation, name));
            name = "Bearing";
            Assert.True(undo.CanUndo);
            Assert.Equal("Rename", undo.UndoDescription);

            ObjectAction undone = (ObjectAction)undo.Undo();
            string redoName = name;
            name = (string)undone.ActionItems[0];
            Assert.Equal("ROI 1", name);
            Assert.False(undo.CanUndo);
            Assert.True(undo.CanRedo);

            ObjectAction redone = (ObjectAction)undo.Redo();
            Assert.Same(undone, redone);
            name = redoName;
            Assert.Equal("Bearing", name);
            Assert.True(undo.CanUndo);
            Assert.False(undo.CanRedo);
        }
    }
}
