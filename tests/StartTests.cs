using Game.Tests.Support;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>J01: boot and scene assembly.</summary>
    public class StartTests
    {
        [Fact]
        public void Boot_loads_main_then_ui_and_locker_room() => Isolated.Run(typeof(StartTests), nameof(BootLoadsScenes));

        internal static void BootLoadsScenes()
        {
            Start.Boot();
            Start.Until(() => SceneManager.GetSceneByName("LockerRoom").isLoaded);

            Assert.False(SceneManager.GetSceneByName("Bootstrap").isLoaded);
            Assert.True(SceneManager.GetSceneByName(LevelManager.MAIN_SCENE).isLoaded);
            Assert.True(SceneManager.GetSceneByName(LevelManager.UI_SCENE).isLoaded);
            Assert.True(GameManager.Initialized);
            Assert.True(UIManager.isReady);
            Assert.False(GameManager.isAdHocMode);
            Assert.Empty(Start.Exceptions());
        }
    }
}
