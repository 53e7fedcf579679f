/*
 * Clicking Play in the Menu scene must show the wait label at once, then load Game with a player
 * within five frames.
 */
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
    [Fact]
    public void PlayShowsPleaseWaitAndLoadsTheGame()
    {
        Start("Menu", "click Play");
        Assert.True(Get<UILabel>("Please Wait").enabled);
        Run("frames 5");
        Assert.Equal("Game", Engine.LoadedScene);
        Assert.NotNull(GameObject.Find("Player"));
    }
}
