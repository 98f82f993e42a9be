// The Story scene: the two speakers, their names and lines, the illustration, and the review view
// after the ending.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the Story scene: the speakers' positions, the text area and its labels, the
        /// buttons that step through the text, and the hidden review view.
        /// </summary>
        static void Story()
        {
            Camera();
            ButtonSound();
            Story story = Make.Obj("Story", tag: "MainCS").Add<Story>(s => s._GLOBAL = Assets.Global);
            story.StoryList = Make.Obj("StoryList");
            // AllStoryList is a new list built from Data.Stories, so adding or removing entries on
            // it leaves Data.Stories unchanged. The GameObjects inside are still shared.
            story.StoryList.Add<StoryList>(l => l.AllStoryList = new List<GameObject>(Data.Stories));
            story.BackgroundImage = Make.Picture("BackgroundImage", null, null);
            story.IllustImage = Make.Picture("IllustImage", null, null, 0, 150);
            story.meramera = Make.Picture("meramera", null, "meramera", 0, 0, false);
            story.Player01 = Make.Obj("Player01", null, -600, -100);
            story.Player02 = Make.Obj("Player02", null, 600, -100);
            story.TextArea = Make.Picture("TextArea", null, "text_area", 0, -300);
            // Story holds its texts as GameObjects, so the label's gameObject is stored. The two
            // name labels are children of TextArea, placed 600 to the left and right.
            story.NameText01 = Make.Label("NameText01", story.TextArea, "", -600, 120).gameObject;
            story.NameText02 = Make.Label("NameText02", story.TextArea, "", 600, 120).gameObject;
            story.TookText = Make.Label("TookText", null, "", 0, -300).gameObject;
            // The two names and the spoken line each get an ObjectControl after they are made.
            foreach (GameObject text in new[] { story.NameText01, story.NameText02, story.TookText })
            {
                text.Add<ObjectControl>();
            }
            // Btn_NextText has no art and no position given.
            story.Btn_NextText = Make.Button("Btn_NextText", null, null, story.TapNextTextBtn);
            // Btn_Next starts inactive and has its own ObjectControl.
            story.Btn_Next = Make.Button("Btn_Next", null, "next", story.TapNextBtn, 800, -480, false);
            story.Btn_Next.Add<ObjectControl>();
            // The review view starts hidden. Its "next" button calls TapMenuBtn, not TapNextBtn.
            story.ViewReview = Make.Picture("ViewReview", null, "review_view", 0, 0, false);
            story.ViewReview.Add<ObjectControl>();
            story.ReviewText = Make.Label("ReviewText", story.ViewReview);
            Make.Button("Btn_Review", story.ViewReview, "review", story.TapReviewBtn, -200, -200);
            Make.Button("Btn_ReviewNext", story.ViewReview, "next", story.TapMenuBtn, 200, -200);
        }
    }
}
