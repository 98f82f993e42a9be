/*
 * Walks the Book scene, which lists player characters or units as thumbnails, and checks paging,
 * the detail view and its animation buttons. StartBook goes through the menu, optionally in
 * another language, and keeps the scene's Book component, which Shown and the tests read. Shown is
 * the first child under Book.Character, or null when nothing is open.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BookTests : GameTest
{
    Book book;

    void StartBook(string languageButton = null)
    {
        StartToMenu(languageButton);
        Tap("Btn_Book");
        Wait(1.5);
        Assert.Equal("Book", Scene);
        book = GameObject.FindGameObjectWithTag("MainCS").GetComponent<Book>();
    }

    static int Thumbs { get { return Player.Objects.Count(g => g.name == "BookThumb(Clone)"); } }

    GameObject Shown { get { return book.Character.transform.childCount > 0 ? book.Character.transform.GetChild(0).gameObject : null; } }

    [Fact]
    public void PagesOfTwelveWithArrowsHiddenAtTheEnds()
    {
        StartBook();
        Assert.Equal("1 / 1", Find<Text>("Page").text);
        // Pages hold twelve. Eight players fit on one page, while units fill 12 and then 8 over
        // two pages, and the arrow at each end of the range is hidden.
        Assert.Equal(8, Thumbs);
        Assert.Null(Find("Btn_PrevChara"));
        Assert.Null(Find("Btn_NextChara"));
        Tap("Btn_Unit");
        Assert.Equal("1 / 2", Find<Text>("Page").text);
        Assert.Equal(12, Thumbs);
        Assert.NotNull(Find("UnitOn"));
        Assert.Null(Find("Btn_PrevChara"));
        Tap("Btn_NextChara");
        Assert.Equal("2 / 2", Find<Text>("Page").text);
        Assert.Equal(8, Thumbs);
        Assert.Null(Find("Btn_NextChara"));
        Tap("Btn_Player");
        Tap("Btn_Unit");
        // Going to Players and back to Units starts again on page 1.
        Assert.Equal("1 / 2", Find<Text>("Page").text);
    }

    [Fact]
    public void AThumbnailOpensTheCharacterWithItsDetailInThePlayersLanguage()
    {
        StartBook("Btn_CN");
        Tap("BookThumb(Clone)#3");
        Assert.Equal("03_Chara(Clone)", Shown.name);
        // With the CN button chosen at the start, the detail sprite takes the _cn suffix.
        Assert.Equal("chara03_detail_cn", Find<SpriteRenderer>("DetailBack").sprite.name);
        Assert.NotNull(Find("Btn_Win"));
        Tap("Btn_Close");
        Tap("Btn_Unit");
        Tap("BookThumb(Clone)#2");
        Assert.Equal("10_Unit(Clone)", Shown.name);
        // A unit is placed at x 170 and 185 below Book.Character, with its own animator
        // controller, and has no Win or Lose buttons.
        Assert.Equal((170f, book.Character.transform.position.y - 185f), (Shown.transform.position.x, Shown.transform.position.y));
        Assert.Equal("chara10_animation(Clone)", Shown.GetComponent<Animator>().runtimeAnimatorController.name);
        Assert.Null(Find("Btn_Win"));
        Assert.Null(Find("Btn_Lose"));
    }

    [Fact]
    public void AnimationButtonsDriveTheShownCharacterAndTestModePlaysEffects()
    {
        StartBook();
        Tap("BookThumb(Clone)#1");
        Animator animator = Shown.GetComponent<Animator>();
        Tap("Btn_Win");
        Assert.EndsWith(" anim=Win", Game.Describe(Shown));
        Tap("Btn_Lose");
        // Lose clears Win, and Stand then clears Lose. Attack and Damage fire triggers but spawn
        // no effect until FlgTest is set.
        Assert.True(animator.Bools["Lose"] && !animator.Bools["Win"]);
        Tap("Btn_Stand");
        Assert.False(animator.Bools["Lose"]);
        Tap("Btn_Attack");
        Assert.Equal("Attack", animator.LastTrigger);
        Tap("Btn_Damage");
        Assert.Equal("Damage", animator.LastTrigger);
        Assert.Null(Find("chara01_attack(Clone)"));

        book.FlgTest = true;
        Tap("Btn_Attack");
        Wait(0.1);
        Assert.NotNull(Find("chara01_attack(Clone)"));
        Tap("Btn_Damage");
        Wait(0.3);
        // In test mode, Damage shows up as a Skill trigger along with the skill effect.
        Assert.Equal("Skill", animator.LastTrigger);
        Assert.NotNull(Find("chara01_skill(Clone)"));
    }

    [Fact]
    public void CloseRemovesTheCharacterWhoComesBackAfreshAndBackReturnsToMenu()
    {
        StartBook();
        Tap("BookThumb(Clone)#1");
        Tap("Btn_Win");
        GameObject shown = Shown;
        Tap("Btn_Close");
        // A destroyed object converts to false, so Close destroys the shown character. Reopening
        // builds a fresh one with no animation state.
        Assert.False(shown);
        Assert.Null(Find("ViewDetail"));
        Tap("BookThumb(Clone)#1");
        Assert.DoesNotContain("anim=", Game.Describe(Shown));
        Tap("Btn_Close");
        Tap("Btn_Back");
        Wait(1.5);
        Assert.Equal("Menu", Scene);
    }
}
