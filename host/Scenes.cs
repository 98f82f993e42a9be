// The scenes as the engine player would load them: each builder makes the scene's objects with
// the components and field values its scripts use, and wires its buttons.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Ties each scene name to its builder. Battle's ChangeScene calls use these same strings,
        /// such as "Story", "Menu" and "AnySel".
        /// </summary>
        public static void Register()
        {
            SceneManager.Register("Cregit", Cregit);
            SceneManager.Register("Title", Title);
            SceneManager.Register("Menu", Menu);
            SceneManager.Register("AnySel", AnySel);
            SceneManager.Register("Battle", Battle);
            SceneManager.Register("Story", Story);
            SceneManager.Register("Book", Book);
        }

        /// <summary>
        /// Every builder shown here calls this before building its scene's objects; Cregit calls it
        /// after Instantiate and Persistent.
        /// </summary>
        static void Camera()
        {
            GameObject camera = Make.Obj("Main Camera", tag: "MainCamera");
            camera.Add<Camera>();
            camera.Add<MainCamera>();
        }

        /// <summary>The splash scene, with the objects that live through every scene.</summary>
        static void Cregit()
        {
            // Of the builders shown, only Cregit instantiates Assets.Global and calls Persistent.
            // The others only hand Assets.Global to their components.
            Object.Instantiate(Assets.Global);
            Persistent();
            Camera();
            GameObject image = Make.Picture("Cregit_Image", null, "cregit_logo", active: false);
            image.Add<ObjectControl>();
            Make.Obj("Cregit", tag: "MainCS").Add<Cregit>(c => { c._GLOBAL = Assets.Global; c.Cregit_Image = image; });
        }

        /// <summary>The loading screen and the network manager; both keep themselves alive.</summary>
        static void Persistent()
        {
            // The loading picture is tagged "Loading" and its SpriteRenderer is set to
            // Color.clear, so it starts out invisible.
            GameObject loadingObj = Make.Picture("Loading", null, "loading");
            loadingObj.tag = "Loading";
            loadingObj.GetComponent<SpriteRenderer>().color = Color.clear;
            Loading loading = loadingObj.Add<Loading>();
            loadingObj.Add<ChangeImage>(c =>
            {
                c.NotStart = true;
                // ImageList holds loading_first and then loading, and DefaultImage is set to
                // loading as well.
                c.ImageList = new List<Sprite> { Make.Art("loading_first"), Make.Art("loading") };
                c.DefaultImage = Make.Art("loading");
            });
            loadingObj.Add<ObjectControl>();
            loadingObj.Add<BGMList>(b => b.AllBGMList = Assets.StageBGM);
            // The canvas with the "Now Loading..." text starts inactive, as a child of the loading
            // picture.
            GameObject canvas = Make.Obj("LoadingCanvas", loadingObj, active: false);
            canvas.Add<Canvas>();
            Make.Label("LoadingText", canvas, "Now Loading...", 0, -400);
            GameObject view = Make.Picture("AppVersionView", loadingObj, "app_version_view", active: false);
            view.Add<ObjectControl>();
            loading.AppVersionView = view;
            loading.NetworkMessTxt = Make.Label("NetworkMessTxt", view);
            // The store button starts inactive inside the hidden app version view.
            loading.Btn_Store = Make.Button("Btn_Store", view, "btn_store", loading.TapStoreBtn, 0, -200, false);

            GameObject managerObj = Make.Obj("NetworkManager", tag: "NetworkManager");
            MyNetworkManager manager = managerObj.Add<MyNetworkManager>();
            manager.ViewNetworkError = Make.Picture("ViewNetworkError", managerObj, "view_network_error", active: false);
            manager.ViewNetworkError.Add<ObjectControl>();
            manager.NetworkErrorText = Make.Label("NetworkErrorText", manager.ViewNetworkError);
            // Closing the error view calls manager.Close, while closing the message view (below)
            // calls MatchMakerStop.
            Make.Button("Btn_NetworkErrorClose", manager.ViewNetworkError, "btn_close", manager.Close, 0, -200);
            manager.ViewNetworkMess = Make.Picture("ViewNetworkMess", managerObj, "view_network_mess", active: false);
            manager.ViewNetworkMess.Add<ObjectControl>();
            manager.NetworkMessText = Make.Label("NetworkMessText", manager.ViewNetworkMess);
            manager.Btn_NetworkMessClose = Make.Button("Btn_NetworkMessClose", manager.ViewNetworkMess, "close", manager.MatchMakerStop, 300, -150);
            GameObject player = Make.Obj("OnLineControler");
            player.Add<UnityEngine.Networking.NetworkIdentity>();
            // OnLineControler gets a NetworkIdentity and the character and stage lists, and is
            // made into the manager's player prefab. spawnPrefabs is a new list built from
            // Data.Units.
            player.Add<OnLineControler>(o => { o.CharaList = Assets.CharaList; o.StageList = Assets.StageList; });
            manager.playerPrefab = Player.MakePrefab(player);
            manager.spawnPrefabs = new List<GameObject>(Data.Units);
        }

        static void Title()
        {
            Camera();
            ButtonSound();
            Title title = Make.Obj("Title", tag: "MainCS").Add<Title>(t => t._GLOBAL = Assets.Global);
            title.Title_Image = Make.Picture("Title_Image", null, "title_ja", 0, 100, false);
            title.Title_Image.Add<ObjectControl>();
            // The title picture starts inactive and its ChangeImage gets the "title" language
            // entry.
            title.Title_Image.Add<ChangeImage>(c => c.DefaultImageList = new List<ChangeImage.ValueList> { Make.Languages("title") });
            title.Touch_Image = Make.Picture("Touch_Image", null, "touch_to_start", 0, -300, false);
            title.Touch_Image.Add<FlashObject>();
            // Btn_Next has no art and starts inactive.
            title.Btn_Next = Make.Button("Btn_Next", null, null, title.TapNextBtn, active: false);
            // The language buttons pass 0, 1 and 2 for Japanese, English and Chinese.
            title.Btn_Japanese = Make.Button("Btn_Japanese", null, "btn_japanese", () => title.TapSelectLanguageBtn(0), -300, -450);
            title.Btn_English = Make.Button("Btn_English", null, "btn_english", () => title.TapSelectLanguageBtn(1), 0, -450);
            title.Btn_CN = Make.Button("Btn_CN", null, "btn_cn", () => title.TapSelectLanguageBtn(2), 300, -450);
            foreach (GameObject button in new[] { title.Btn_Japanese, title.Btn_English, title.Btn_CN })
            {
                button.Add<_2dxFX_GrayScale>();
            }
        }

        /// <summary>The button sound that BtnAudioSource sets to the saved SE volume.</summary>
        static GameObject ButtonSound()
        {
            GameObject sound = Make.Obj("BtnAudioSource");
            // Make.ButtonSound is static, so each scene that builds a button sound replaces the
            // previous one.
            Make.ButtonSound = sound.Add<AudioSource>(a => a.clip = new AudioClip("se_button"));
            sound.Add<BtnAudioSource>();
            return sound;
        }
    }
}
