/*
 * Runs the cupcake decorating stage of this level. Awake reads the chosen theme from PlayerPrefs
 * and restores saved decoration sprites. Through loadIcon it also builds the list of icon
 * categories, puts a delete entry at the front of each and loads their thumbnails. StartGame plays
 * an intro animation, wires the icon click listeners after three seconds and opens the first
 * category bar. Each icon click goes through ChangeSomeThing, which applies or clears a part of
 * the cupcake and saves the choice. The next-step button walks the categories via NextSecondBars
 * and PreSecondBars until the last one, where the result is saved and the map page loads.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using Spine;
using System.Collections;
using UnityEngine.Events;
using System.Text;
using System.Linq;

namespace Level4
{
    public class GameViewController : BaseGameViewController
    {
        [Space]
        public Transform make;

        /// <summary>
        /// Holds one child per theme; each theme holds one child per icon category, and each
        /// category holds its icon buttons.
        /// </summary>
        public Transform secondIconParent;

        /// <summary>
        /// Categories of the chosen theme in child order, filled by loadIcon; NextSecondBars walks
        /// it with nextIndex.
        /// </summary>
        List<Transform> secondIconNameList = new List<Transform> ();

        List<CollisionTriggerTool> ct = new List<CollisionTriggerTool> ();
        CollisionTriggerTool[] ctTools;

        string[] decName = new string[]{ "23", "24", "25", "26" };    

        public Transform forwardButton;

        string switchName;

        int switchIndex;

        Transform princess;

        Transform dragPrincess;

        Transform table;

        Transform wtf;

        Transform face;

        Transform cupCake;

        public GameObject startPart;

        public GameObject endPart;

        string[] soundName = new string[]{ "great", "cool", "wonderful", "welldone", "greatjob" };

        /// <summary>
        /// Counts PlayRandomSounds calls so that every third looping call plays the bigger effect.
        /// </summary>
        int soundNum;

        public GameObject choosPart;

        AudioSource audioPlayer;

        private void Awake ()
        {
            // The stored theme is 1-based text, so the default "1" selects theme child 0.
            switchName = PlayerPrefs.GetString ("ChooseType", "1");
            switchIndex = int.Parse (switchName) - 1;
            ctTools = make.GetComponentsInChildren<CollisionTriggerTool> ();
            foreach (var item in ctTools) {
                ct.Add (item);
            }
            foreach (var item in ct) {
                addListeners (item);
            }
            princess = container.Find ("Decoration");

            table = container.Find ("Table");
            wtf = container.Find ("WTF");

            cupCake = container.Find ("CupCake");

            StartCoroutine (loadIcon (switchIndex));
            // Each decoration child restores its sprite from the PlayerPrefs key equal to its own
            // name, falling back to "1".
            for (int i = 0; i < princess.childCount; i++) {
                string name = princess.GetChild (i).name;
                string data = PlayerPrefs.GetString (name, "1");
                StartCoroutine (ChangeSkin.LoadSprite (data, princess.GetChild (i).GetComponent<SpriteRenderer> ()));
            }

            StartCoroutine (ChangeSkin.LoadSprite ("cake.png", cupCake.GetChild (0).GetComponent<SpriteRenderer> ()));
            dragPrincess = make.Find ("Princess");

            face = container.Find ("Face");
            // Parented under the decoration so it moves with it when the decoration is animated in
            // StartGame, then set to a fixed local offset.
            face.SetParent (princess);
            face.DOLocalMoveZ (0, 0.01f);
            face.localPosition = new Vector3 (-0.04f, 0.54f, 0);
        }

        void loadListen ()
        {
            // Each category's listener count is fixed: 21 buttons for the third category and 11
            // for every other one, counting the delete entry loadIcon placed first.
            int count = secondIconParent.GetChild (switchIndex).GetChild (0).childCount;
            for (int i = 0; i < secondIconParent.GetChild (switchIndex).childCount; i++) {
                if (i == 2) {
                    count = 21;
                } else {
                    count = 11;
                }
                for (int j = 0; j < count; j++) {
                    addIconStickerListeners (secondIconParent.GetChild (switchIndex).GetChild (i).GetChild (j));
                }
            }
        }

        void addListeners (CollisionTriggerTool target)
        {
            // A tool named X is routed by SendMessage to a method named XDragTool on this object,
            // for example dragPrincessDragTool below.
            string funcName = target.name + "DragTool";

            target.onHoverCollisionsEvt.AddListener (() => {
                SendMessage (funcName, target);
            });
        }

        IEnumerator loadIcon (int layer)
        {
            // Everything before the final yield runs synchronously inside the StartCoroutine call
            // in Awake, so the list and the delete entries exist once Awake returns.
            for (int i = 0; i < secondIconParent.GetChild (layer).childCount; i++) {
                secondIconNameList.Add (secondIconParent.GetChild (layer).GetChild (i));
                
            }
            for (int i = 0; i < secondIconParent.GetChild (switchIndex).childCount; i++) {
                // The delete entry copies the first icon of the first category and takes the name
                // ChangeSomeThing checks for, with delete.png in both images.
                var del = GameObject.Instantiate<GameObject> (secondIconParent.GetChild (switchIndex).GetChild (0).GetChild (0).gameObject);
                del.name = "delete";

                StartCoroutine(ChangeSkin.LoadTexture(ChangeSkin.ResourceType.StreamingAssets, "delete.png", del.transform.GetChild(0).GetComponent<Image>()));       
                StartCoroutine(ChangeSkin.LoadTexture(ChangeSkin.ResourceType.StreamingAssets, "delete.png", del.transform.GetChild(1).GetComponent<Image>()));            
                
                del.transform.SetParent (secondIconParent.GetChild (switchIndex).GetChild (i));
                del.transform.localScale = Vector3.one;
                // As first sibling, delete sits at child index 0, which is why the thumbnail loop
                // below starts at 1; joining the category's ToggleGroup makes it exclusive with
                // the other icons.
                del.transform.SetAsFirstSibling ();
                del.GetComponent<Toggle> ().group = del.transform.parent.GetComponent<ToggleGroup> ();
            }
            for (int i = 0; i < secondIconParent.GetChild (layer).childCount; i++) {
                // The category name up to its last underscore is the folder name, e.g. cup_Icons
                // gives cup.
                string iconName = secondIconParent.GetChild (layer).GetChild (i).name.Substring (0, secondIconParent.GetChild (layer).GetChild (i).name.LastIndexOf ("_")); 
                for (int j = 1; j < secondIconNameList [i].childCount; j++) {
                    // An icon named cup_3 yields index 3 and the thumbnail path
                    // themeName/cake/cup/2/icon_cup_3.png; both child Images get the same texture.
                    int iconIndex = int.Parse (secondIconNameList [i].GetChild (j).name.Substring (secondIconNameList [i].GetChild (j).name.LastIndexOf ("_") + 1));
                    string path = secondIconParent.GetChild (layer).name + "/cake/" + iconName + "/2/icon_" + iconName + "_" + iconIndex + ".png";
                    StartCoroutine (ChangeSkin.LoadTexture (ChangeSkin.ResourceType.StreamingAssets, path, secondIconParent.GetChild (layer).GetChild (i).GetChild (j).GetChild (0).GetComponent<Image> ()));
                    StartCoroutine (ChangeSkin.LoadTexture (ChangeSkin.ResourceType.StreamingAssets, path, secondIconParent.GetChild (layer).GetChild (i).GetChild (j).GetChild (1).GetComponent<Image> ()));
                }
            }
            yield return new WaitForSeconds (0.5f);
        }

        public void StartGame ()
        {
            AudioManager.Instance.PlaySoundEffect ("Vo/bag_in", 1f, 2.0f);

            AudioManager.Instance.PlaySoundEffect ("Vo/bag_in", 1f, 4.5f);

            // Intro by delay: table at 1.5 s, wtf at 2.5 s, cupcake at 4 s, decoration at 5 s;
            // icon listeners are added at 3 s, after loadIcon has inserted the delete entries.
            bg.DOScale (1.0f, 1.5f);
            table.DOScaleY (1.1f,   1f).SetDelay (1.5f);
            wtf.DOLocalMoveY (-3.8f, 1, false).SetDelay (2.5f);
            cupCake.DOLocalMoveX (-0.21f, 1, false).SetDelay (4f);
            StartCoroutine (DelayCallBack (3f, () => {
                loadListen ();
            }));
            // When the decoration arrives, the first category bar opens and startPart shows for
            // two seconds.
            princess.DOLocalMove (new Vector3 (-0.25f, 1.88f, -1), 1, false).SetDelay (5).OnComplete (() => {
                NextSecondBars ();
                startPart.SetActive (true);
                StartCoroutine (DelayCallBack (2f, () => {
                    startPart.SetActive (false);
                }));
            });
        }

        void addIconStickerListeners (Transform target)
        {
            target.GetComponent<ToolIconButton> ().onClickEvent.AddListener (() => {
                SendMessage ("ChangeSomeThing", target);
            });
        }

        void ChangeSomeThing (Transform go)
        {
            // The button's category name before its last underscore names the cupcake child to
            // change, e.g. sugar_Icons targets cupCake/sugar.
            string templateName = go.parent.name.Substring (0, go.parent.name.LastIndexOf ("_"));
            Transform templateTrans = cupCake.Find (templateName);
            // Delete resets only the current part: sugar loses all its stickers and their saved
            // paths, cup gets back the default cake.png, any other part has its sprite cleared;
            // the next-step button is hidden so a new choice is needed.
            if (go.name == "delete") {
                if (templateTrans.name == "sugar") {
                    for (int i = 0; i < templateTrans.childCount; i++) {
                        // Destroy takes effect at the end of the frame, so childCount and the
                        // child names stay valid for the whole loop.
                        Destroy (templateTrans.GetChild (i).gameObject);
                        PlayerPrefs.DeleteKey (templateTrans.GetChild (i).name);
                        PlayerPrefs.Save ();
                    }
                } else if (templateTrans.name == "cup") {
                    StartCoroutine (ChangeSkin.LoadSprite ("cake.png", cupCake.GetChild (0).GetComponent<SpriteRenderer> ()));
                } else {
                    templateTrans.GetComponent<SpriteRenderer> ().sprite = null;
                }
                LevelPageManager.Instance.uiController.btnNext.gameObject.SetActive (false);
                return;
            }

            string iconIndexStr = go.name.Substring (go.name.LastIndexOf ("_") + 1);
            int iconIndex = int.Parse (iconIndexStr);
            // Full-size art lives in folder 1 while loadIcon's thumbnails use folder 2 with an
            // icon_ prefix; icon cup_3 gives themeName/cake/cup/1/cup_3.png.
            string path = secondIconParent.GetChild (switchIndex).name + "/cake/" + templateName + "/1/" + templateName + "_" + iconIndex + ".png";
            PlayerPrefs.SetString (templateName + "CupCake", path);
            PlayRandomSounds (true);

            base.StartCoroutine(ChangeSkin.LoadSprite(path, templateTrans.GetComponent<SpriteRenderer>()));

            LevelPageManager.Instance.quanpingsmallParticle.transform.position = templateTrans.position;
            LevelPageManager.Instance.quanpingsmallParticle.Play ();
            AudioManager.Instance.PlaySoundEffect ("UI/shiny", 1f);
            // Pressing next opens the following category; once NextSecondBars reports none left,
            // the finishing sequence runs instead.
            LevelPageManager.Instance.uiController.ShowNextStepBtn (() => {
                if (!NextSecondBars ()) {
                    HidePreBtn ();
                    endPart.SetActive (true);
                    LevelPageManager.Instance.uiController.HideBottomSecondBar ();
                    LevelPageManager.Instance.uiController.ShowShareBtn ();
                    AudioManager.Instance.PlaySoundEffect ("Vo/magic1", 1f);
                    StartCoroutine (DelayCallBack (0.3f, () => {
                        LevelPageManager.Instance.uiController.ShowNextStepBtn (() => {
                            endPart.SetActive (false);
                            // The sticker count and each sticker's local position are saved next
                            // to the per-sticker paths stored when they were created.
                            Transform sugar = cupCake.Find ("sugar");
                            PlayerPrefs.SetInt ("sugarChidrens", sugar.childCount);
                            for (int i = 0; i < sugar.childCount; i++) {
                                PlayerPrefsX.SetVector3 (sugar.GetChild (i).name + "Position", sugar.GetChild (i).localPosition);
                                PlayerPrefs.Save ();                               
                            }
                            // The scene name after its first five characters is the level number;
                            // in Level4 the default 1 is below 4, so the value becomes 4.
                            if (PlayerPrefs.GetInt("lockNum" + switchName, 1) < int.Parse(Application.loadedLevelName.Substring(5))) {
                                PlayerPrefs.SetInt("lockNum" + switchName, 4);//解锁下一个关卡的缩略图
                                PlayerPrefs.Save();
                            }
                            Loading.Create ("MapPage",0);
                        });
                    }));
                    StartCoroutine (DelayCallBack (2f, () => {
                       
                    }));

                    LevelPageManager.Instance.uiController.btnNext.gameObject.SetActive (false);
                }
            });



            // Only sugar creates draggable stickers; other parts stop after the sprite swap.
            if (templateTrans.name != "sugar") {
                return;
            }
            AudioManager.Instance.PlaySoundEffect ("Vo/stick", 1f);

            int[] scaleValue = new int[]{ -1, 1 };
            int randSign = scaleValue [UnityEngine.Random.Range (0, 2)];
            GameObject sticker = new GameObject (templateName);
            // Named by the current child count, e.g. sugar2 when two stickers exist; this name is
            // the PlayerPrefs key for its path and later for its position.
            sticker.name = "sugar" + templateTrans.childCount;
            sticker.transform.parent = templateTrans;
            // The sticker starts at (7,7) or (-7,-7), both axes sharing one random sign, and later
            // flies from there to the part.
            sticker.transform.position = new Vector3 (7 * randSign, 7 * randSign, -0.2f);
            sticker.transform.DOScale (Vector3.one, 0.3f).SetEase (Ease.OutCirc);

            SpriteRenderer stickSr = sticker.AddComponent<SpriteRenderer> ();
            stickSr.gameObject.layer = LayerMask.NameToLayer ("captrue");

            StartCoroutine(ChangeSkin.LoadSprite(path, stickSr));

            PlayerPrefs.SetString (sticker.name, path);

            stickSr.sortingLayerName = "Default";
           
            stickSr.sortingOrder = 0;

            // Collider and dragging are added after 0.3 s; the sticker then flies to the part over
            // 1 s while making five 360-degree turns of 0.2 s each.
            StartCoroutine (DelayCallBack (0.3f, () => {
                BoxCollider2D boxCollider2D = sticker.AddComponent<BoxCollider2D>(); 
                boxCollider2D.isTrigger = true;

                var drager = sticker.AddComponent<SpriteDrag> (); 
                drager.dragCheckUGUI = false;
                drager.dragOffsetZ = -1; 
                drager.isDragOriginPoint = true;
                drager.dragOffset = new Vector2 (-0.25f, 0.25f);
                Vector3 targetPos = templateTrans.position;
                sticker.transform.DOMove (targetPos, 1f);
                sticker.transform.DORotate (new Vector3 (0f, 0f, 360f), 0.2f, RotateMode.LocalAxisAdd).SetLoops (5, LoopType.Incremental);

                // A drop where no collider on the captrueCheack layer lies under the sticker sends
                // it back to the part's position in white.
                drager.OnEndDragAction += delegate (SpriteDrag obj) {
                    obj.transform.localScale = Vector3.one;
                    var ranges = Physics2D.OverlapPointAll (obj.transform.position, 1 << LayerMask.NameToLayer ("captrueCheack"));
                    if (ranges == null || ranges.Length == 0) {
                        obj.transform.position = targetPos; 
                        sticker.GetComponent<SpriteRenderer> ().color = Color.white;
                    }
                };
                Vector3 mousePrePos = Vector3.zero;
                drager.OnDragAction += delegate (SpriteDrag obj) {
                    // Horizontal movement beyond 0.01 pixels flips the sprite to face the drag
                    // direction.
                    float x = Input.mousePosition.x - mousePrePos.x; 
                    if (Mathf.Abs (x) > 0.01f) {
                        if (x < 0) {
                            drager.spriteRender.flipX = true;
                        } else {
                            drager.spriteRender.flipX = false;
                        }
                    }
                    mousePrePos = Input.mousePosition;
                    // Outside the allowed area the sticker turns gray and its scale oscillates
                    // with the frame count; back inside, scale and colour are restored.
                    var ranges = Physics2D.OverlapPointAll (obj.transform.position, 1 << LayerMask.NameToLayer ("captrueCheack"));
                    if (ranges == null || ranges.Length == 0) {
                        float scaleDelta = Mathf.Sin(Time.frameCount) * 0.1f;
                        drager.transform.localScale += new Vector3(scaleDelta, scaleDelta, 1f);
                        sticker.GetComponent<SpriteRenderer> ().color = Color.gray;
                    } else {
                        obj.transform.localScale = Vector3.one;
                        sticker.GetComponent<SpriteRenderer> ().color = Color.white;
                    }
                };
            }));
        }
      
        void PlayRandomSounds (bool loop = false)
        {
            // With loop true, calls 3, 6, 9 and so on play magic1, punch the background and table
            // and show choosPart, and still play a praise clip; other looping calls play nothing.
            // With loop false a praise clip always plays.
            bool play = true;
            soundNum++;
            if (loop && soundNum % 3 != 0) {
                play = false;
            }
            if (loop && soundNum % 3 == 0) {
                AudioManager.Instance.PlaySoundEffect ("Vo/magic1", 1f, 0f);
                // One random scale serves both punches; choosPart is hidden when the background
                // punch completes.
                Vector3 scale = new Vector3 (UnityEngine.Random.Range (1.5f, 2f), UnityEngine.Random.Range (1.5f, 2f), 0);
                bg.DOScale (2.0f, 1.5f);
                bg.DOPunchScale (scale, UnityEngine.Random.Range (1.7f, 2.2f), UnityEngine.Random.Range (1, 2)).OnComplete (delegate() {
                    bg.DOScale (1.0f, 0.2f);
                    choosPart.SetActive (false);
                });
                choosPart.SetActive (true);
                table.DOScale (2.0f, 1.5f);
                table.DOPunchScale (scale, UnityEngine.Random.Range (1.7f, 2.2f), UnityEngine.Random.Range (1, 2)).OnComplete (delegate() {
                    table.DOScale (1.1f, 0.2f);
                });
            }
            if (play) {
                AudioManager.Instance.PlaySoundEffect ("Vo/" + soundName [UnityEngine.Random.Range (0, soundName.Length)], 1f, 0f);
            }
        }

        void PlayAudio (string audioName)
        {

            // The AudioSource is added on first use and reused; a clip still playing is stopped
            // before the Resources clip named audioName starts.
            if (audioPlayer == null) {
                audioPlayer = gameObject.AddComponent<AudioSource> ();
            }
            if (audioPlayer.isPlaying) {
                audioPlayer.Stop ();
            }
            AudioClip audioClip = Resources.Load<AudioClip> (audioName);
            audioPlayer.clip = audioClip;
            audioPlayer.Play ();
        }

        public void ShowFowardStepBtn ()
        {
            var nextTouch = forwardButton.GetComponent<UITouchScale> ();
            if (nextTouch != null) {
                // An already visible button is left alone, so repeated calls don't restart its
                // animation.
                if (nextTouch.gameObject.activeSelf) {
                    return;
                }
                nextTouch.gameObject.SetActive (true);
                GamePageManager.gamePageInstance.PlayQuanpingsmallParticleAt (nextTouch.transform.position);
                // Touch scaling is off while the button grows to (-0.8,0.8,0.8), the negative x
                // mirroring it, and is switched back on when the tween completes.
                nextTouch.enabled = false;
                nextTouch.transform.DOScale (new Vector3 (-0.8f, 0.8f, 0.8f), 0.5f).SetEase (Ease.OutBack).OnComplete (delegate() {
                    nextTouch.enabled = true;                          
                });
            }
        }

        /// <summary>
        /// Index of the next category to show, so the one on screen is nextIndex - 1.
        /// </summary>
        int nextIndex;

        bool NextSecondBars ()
        {
            UITouchScale button = forwardButton.GetComponent<UITouchScale> ();
            // Returns false past the last category, which ChangeSomeThing treats as the end of the
            // stage.
            if (nextIndex >= secondIconNameList.Count) {
                return false;
            }
            LevelPageManager.Instance.uiController.ShowBottomSecondBar (secondIconNameList [nextIndex].GetComponent<RectTransform> ());
            if (secondIconNameList [nextIndex].name == "cup_Icons") {
                AudioManager.Instance.PlaySoundEffect ("Vo/25", 1f);
            }
            if (secondIconNameList [nextIndex].name == "glitter_Icons") {
                AudioManager.Instance.PlaySoundEffect ("Vo/26", 1f);
            }
            if (secondIconNameList [nextIndex].name == "frosting_Icons") {
                AudioManager.Instance.PlaySoundEffect ("Vo/23", 1f);
            }
            nextIndex++;
            // Once the second category has opened, the forward button is rewired to go back and
            // shown; RemoveAllListeners keeps a single listener however often this runs.
            if (nextIndex == 2) {
                button.onTouchClick.RemoveAllListeners ();
                button.onTouchClick.AddListener (() => {
                    PreSecondBars ();
                });
                ShowFowardStepBtn ();
            }
            return true;
        }

        void PreSecondBars ()
        {
            // Stepping back two and then forward one shows the previous category: with bar 2 shown
            // nextIndex is 3, drops to 1, and NextSecondBars shows bar 1 and leaves 2. At 0 the
            // first bar is next, so the back button is hidden.
            nextIndex -= 2;
            if (nextIndex == 0) {
                HidePreBtn ();
            }
            NextSecondBars ();
        }

        void HidePreBtn ()
        {
            UITouchScale button = forwardButton.GetComponent<UITouchScale> ();
            button.enabled = false;
            button.gameObject.SetActive (false);
            // Zero scale makes ShowFowardStepBtn grow the button from nothing when it next
            // appears.
            button.transform.localScale = Vector3.zero;
        }
        #region

        /// <summary>
        /// Target of the hover message from a tool named dragPrincess; with no body, such hovers do
        /// nothing.
        /// </summary>
        void dragPrincessDragTool (CollisionTriggerTool tool)
        {
        }

        #endregion

        protected override void OnGameDone ()
        {            
            base.OnGameDone ();
        }

        /// <summary>
        /// Empty override, so the base class's handling of all tools being done does not run.
        /// </summary>
        protected override void OnAllToolsDone ()
        {            
           
        }

       
    }
}
