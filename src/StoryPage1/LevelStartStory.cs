/*
 * Starts a level's opening story on top of LevelStoryBase. Almost every override just defers to
 * the base. StartStory runs the base setup and, after 0.2 s, starts the base dialogue coroutine
 * through StartAnimation and ShowArmature. When the story finishes, the base finish logic runs
 * first and then the story's own GameObject is destroyed.
 */
using System.Collections;
using UnityEngine;

namespace StoryPage1
{
    public class LevelStartStory : LevelStoryBase
    {
	    protected override void Start ()
        {
            base.Start();
        }

        public override void StartStory()
        {
            base.StartStory();

            StartCoroutine (DelayCall(0.2f, StartAnimation ));
	    }

	    protected override void ReadData ()
        {
            base.ReadData();
	    }

	    protected override void OnInteraction (SpriteTouch touch)
        {
            base.OnInteraction (touch);
	    }

	    void StartAnimation ()
        {
		   ShowArmature();
	    }


	    void ShowArmature ()
        {
            StartCoroutine(StartDialogue());
	    }

	    protected override IEnumerator StartDialogue ()
        {
		   // Returns the base enumerator unchanged, so the dialogue runs exactly as LevelStoryBase
		   // defines it.
		   return base.StartDialogue ();
	    }

	    protected override void CheckRoleAnimation (SoundTimeLinePlayer.TimeLineData data)
        {
		    base.CheckRoleAnimation (data);
	    }

	    public override void Skip ()
        {
		    base.Skip ();
	    }

	    public override void SkipAll ()
        {
		    base.SkipAll ();
	    }
        protected override void OnStoryFinish()
        {
            base.OnStoryFinish();
            // Runs after the base finish logic so that logic still has a live object to work on.
            Destroy(gameObject);
        }
	
    }
}
