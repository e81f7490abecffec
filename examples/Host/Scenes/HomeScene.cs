using QUAROBEX;
using UnityEngine.UI;

namespace Host.Scenes
{
    // The story intro: the story picture, Elsa and Lily (they slide in) and the dialogue box.
    public static class HomeScene
    {
        public static void Register() => Build.Scene("HomeScene", () =>
        {
            Build.Camera();
            var canvas = Build.Canvas();
            var story = Build.Root("StoryPage").AddComponent<StoryPageManager>();
            story.story1 = Build.Ui("Story", canvas, 0, 0, 1280, 720).gameObject.AddComponent<Image>();
            story.elsa = Build.Image("Elsa", canvas, -800, -100).transform;
            story.lily = Build.Image("Lily", canvas, 800, -100).transform;
            story.talkUI = Build.Talk(canvas);
        });
    }
}
