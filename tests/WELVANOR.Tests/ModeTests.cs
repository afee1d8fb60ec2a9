using MELRALOR.UI;

namespace WELVANOR.Tests
{
    public class ModeTests
    {
        [Fact]
        public void CallerModeNamesMapOntoTheThreeModes()
        {
            // Compared as numbers: the enum's declaring type is a WPF control.
            Assert.Equal((int)ToggleModeButton.Mode.SELECT, (int)ToggleModeButton.Mode.Select);
            Assert.Equal((int)ToggleModeButton.Mode.REMOVE, (int)ToggleModeButton.Mode.EXCLUDE);
            Assert.Equal((int)ToggleModeButton.Mode.EDIT, (int)ToggleModeButton.Mode.MODIFICATION);
            Assert.NotEqual((int)ToggleModeButton.Mode.Deselect, (int)ToggleModeButton.Mode.Edit);
        }
    }
}
