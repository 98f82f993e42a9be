// The Book scene: pages of character and unit thumbnails, and the detail view with its animation
// buttons.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the Book scene. The camera and button sound come first, then the Book component,
        /// then the objects whose fields it holds.
        /// </summary>
        static void Book()
        {
            Camera();
            ButtonSound();
            // The Book component is made and tagged "MainCS" before anything else, because the
            // buttons below take its methods (TaPrevChara, TapPlayerBtn and so on) as their tap
            // handlers.
            Book book = Make.Obj("Book", tag: "MainCS").Add<Book>(b => b._GLOBAL = Assets.Global);
            book.CharaList = Make.Obj("CharaList");
            book.CharaList.Add<CharaList>(c =>
            {
                // Characters come first and units after them in one list. CharaCount and UnitCount
                // mark where the two halves meet: with 8 characters and 5 units, indexes 0 to 7
                // are characters and 8 to 12 are units.
                c.CharacterList = Data.Characters.Concat(Data.Units).ToList();
                c.CharaCount = Data.Characters.Count;
                c.UnitCount = Data.Units.Count;
            });
            GameObject scroll = Make.Obj("CharaScroll", null, 0, -100);
            book.ScrollRect = scroll.Add<ScrollRect>();
            book.content = Make.Obj("Content", scroll);
            // The BookThumb thumbnail is passed through Player.MakePrefab, and the result is kept
            // as textPrefab.
            book.textPrefab = Player.MakePrefab(Thumbnail("BookThumb", null, null, 0, 0));
            book.Page = Make.Label("Page", null, "", 0, -450);
            book.Btn_PrevChara = Make.Button("Btn_PrevChara", null, "previous", book.TaPrevChara, -800, -100);
            book.Btn_NextChara = Make.Button("Btn_NextChara", null, "next", book.TaNextChara, 800, -100);
            Make.Button("Btn_Player", null, "tab_player", book.TapPlayerBtn, -200, 400);
            Make.Button("Btn_Unit", null, "tab_unit", book.TaUnitBtn, 200, 400);
            // PlayerOn is built active and UnitOn is built with a trailing false, so the player
            // tab starts out as the highlighted one.
            book.PlayerOn = Make.Picture("PlayerOn", null, "tab_player_on", -200, 400);
            book.UnitOn = Make.Picture("UnitOn", null, "tab_unit_on", 200, 400, false);
            Make.Button("Btn_Back", null, "back", book.TapBackBtn, -800, 480);

            // The detail view is built inactive with its own ObjectControl. Everything below is
            // parented to it, so the back picture, the character holder and the animation buttons
            // show and hide with it.
            book.ViewDetail = Make.Picture("ViewDetail", null, "detail_view", 0, 0, false);
            book.ViewDetail.Add<ObjectControl>();
            book.DetailBack = Make.Picture("DetailBack", book.ViewDetail, null, 300, 0);
            // Detail and ViewDetail refer to the same object.
            book.Detail = book.ViewDetail;
            book.Character = Make.Obj("Character", book.ViewDetail, -300, -100);
            Make.Button("Btn_Stand", book.ViewDetail, "stand", book.TapStandBtn, -500, -400);
            Make.Button("Btn_Attack", book.ViewDetail, "attack", book.TapAttackBtn, -300, -400);
            Make.Button("Btn_Damage", book.ViewDetail, "damage", book.TapDamageBtn, -100, -400);
            // Of the animation buttons, only Win and Lose are kept in fields on Book. Stand,
            // Attack and Damage are wired to their handlers but not stored.
            book.Btn_Win = Make.Button("Btn_Win", book.ViewDetail, "win", book.TapWinBtn, 100, -400);
            book.Btn_Lose = Make.Button("Btn_Lose", book.ViewDetail, "lose", book.TapLoseBtn, 300, -400);
            Make.Button("Btn_Close", book.ViewDetail, "close", book.TapCloseBtn, 800, 450);
        }
    }
}
