/*
 * Drives one whole run of the program through Program.RunStep, checking scenes and UI state along
 * the way: from the title to the trailer, from the trailer into chapter 1 level 1, running right
 * until the win screen, Escape back to the level list, and then a restart from the title.
 */
using Assets.Scripts.CharacterControlling;
using Assets.Scripts.Enums;
using Assets.Scripts.FSM;
using UnityEngine;
using Xunit;

/// <summary>
/// One play-through from the program's start, driven as the example is: through Program.RunStep.
/// </summary>
public class PlayThroughTests : GameTest
{
    [Fact]
    public void FromTheTitleThroughTheTrailerAndLevelOneBackToTheLevelList()
    {
        StartProgram();
        Program.RunStep("click PlayButton");
        Program.RunStep("60");
        Assert.Equal(Scenes.Trailer, ActiveScene);

        Program.RunStep("1 Submit");
        Program.RunStep("60");
        Assert.Equal("Assets/Scenes/Chapter1/Level_1.unity", ActiveScene);
        Assert.Equal("0/1", UIController.Instance.SoulsText.text);

        Program.RunStep("30 Horizontal=1");
        FSMCharacterControl player = FSMCharacterControl.Instance;
        Assert.Equal(StateID.CharacterRun, player.Fsm.CurrentStateID);
        // Running right for 150 more frames collects the level's only soul (0/1 becomes 1/1) and
        // ends on the win screen. The win screen pauses time and stores progress under the key
        // Chapter0Level0.
        Program.RunStep("150 Horizontal=1");
        Assert.Equal("1/1", UIController.Instance.SoulsText.text);
        Assert.Equal(8f, player.StartPosition.x);
        Assert.Equal(InGameMenuStates.WinScreen, UIController.Instance._currentState);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(PlayerPrefs.GetInt("Chapter0Level0") >= 1);

        Program.RunStep("1 key=Escape");
        Program.RunStep("60");
        Assert.Equal(Scenes.MainMenu, ActiveScene);
        Assert.Equal(MainMenuStates.Level, UIManager.Instance._currentState);
        Assert.True(UIManager.Instance.LevelList.activeSelf);
        Assert.True(UIManager.Instance.LevelChoiceObjects[1].GetChild(0).gameObject.activeSelf);
        NoExceptions();

        // After the restart, the same click shows PizzaMenu in the Chapter state right away.
        RestartProgram();
        Program.RunStep("click PlayButton");
        Assert.True(UIManager.Instance.PizzaMenu.activeSelf);
        Assert.Equal(MainMenuStates.Chapter, UIManager.Instance._currentState);
        NoExceptions();
    }
}
