/*
 * Checks the logo scene's timing: the logo starts invisible on black, is fully shown on white
 * after 2.6 simulated seconds while the scene is still Logo, and Title follows within another half
 * second with no errors logged.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CompanyLogoTests
{
    [Fact]
    public void LogoFadesInThenTitleLoadsAfterTwoPointEightSeconds()
    {
        Game.Start();
        CompanyLogoVC logo = GameObject.Find("CompanyLogoVC").GetComponent<CompanyLogoVC>();
        Assert.Equal(Color.black, logo.imageBackground.color);
        Assert.Equal(0f, logo.imageLogo.color.a);

        Player.RunFor(2.6f);
        Assert.Equal("Logo", SceneManager.GetActiveScene().name);
        Assert.Equal(Color.white, logo.imageBackground.color);
        Assert.Equal(1f, logo.imageLogo.color.a);

        Game.RunUntilScene("Title", 0.5f);
        Assert.Empty(Player.Errors);
    }
}
