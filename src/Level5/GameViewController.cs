/*
 * Runs a decorating level: the player dresses items on a table from a sequence of icon bars, then
 * finishes through a share screen or an eating scene. Awake reads the chosen type and builds the
 * icon bars, inserting a "delete" toggle at the front of each bar. StartGame then restores the
 * saved decoration, cupcake and sugar, wires the icons and plays the intro tweens. Clicking an
 * icon reaches ChangeSomeThing through SendMessage, which fills or clears the matching table slot.
 * The shared nextIndex counter drives NextSecondBars and PreSecondBars forward and back until the
 * last bar is done.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Level5
{
    public class GameViewController : BaseGameViewController
    {
        [Space(1)] public Transform secondIconParent;
        public Transform forwardButton;
        Transform princess;
        Transform cupCake;
        Transform onTable;
        Transform oldDec;
        Transform hu;

        /// <summary>
        /// Zero-based form of the "ChooseType" preference; "1" gives 0.
        /// </summary>
        int switchIndex;
        string switchName;
        /// <summary>
        /// Bars of icon layer 0 in hierarchy order, filled once by loadIcon; nextIndex points into
        /// this list.
        /// </summary>
        List<Transform> secondIconNameList = new List<Transform>();
        public GameObject startPart;
        public ParticleSystem moveInPart;
        /// <summary>
        /// Praise clips picked at random by PlayRandomSounds.
        /// </summary>
        string[] soundName = { "great", "cool", "wonderful", "welldone", "greatjob" };
        /// <summary>
        /// Counts PlayRandomSounds calls so that every third call can add the extra effect.
        /// </summary>
        int soundNum;
        AudioSource audioPlayer;
        /// <summary>
        /// Index of the next bar to show; after a bar is shown it is one past that bar.
        /// </summary>
        int nextIndex = 0;

        public Transform botton;
        public GameObject tapToEat;
        public GameObject eatPic;
        public GameObject eatPicPop;
        /// <summary>
        /// Voice clips for the first four bars; NextSecondBars indexes this only while nextIndex is
        /// 0 to 3.
        /// </summary>
        string[] decName = { "29", "28", "31", "30" };

        void Awake()
        {
            switchName = PlayerPrefs.GetString("ChooseType", "1");
            // int.Parse throws if the stored value is not a number.
            switchIndex = int.Parse(switchName) - 1;
            princess = container.Find("OldDec/Decoration");
            cupCake = container.Find("OldDec/CupCake");
            onTable = container.Find("OnTable");
            hu = container.Find("hu");
            bg.GetComponent<DisplaySpriteFrames>().displayIndex = int.Parse(PlayerPrefs.GetString("ChooseType", "1")) - 1;
            // Runs in Awake so the delete toggles already exist when StartGame adds click
            // listeners to every bar child.
            loadIcon(0);
        }

        /// <summary>
        /// Called once preloading is done. Each decoration child loads the sprite path saved under
        /// its own name, defaulting to "1". Each cupcake child, except the last, uses its name plus
        /// "CupCake" as the key. The loop at 66 adds listeners for every child of every layer-0
        /// bar, delete toggles included. Saved sugar pieces are rebuilt with their sprite and
        /// position. The intro tweens start at 3, 4.5 and 5.5 seconds, matching the three delayed
        /// bag sounds, and the first bar opens once the decoration has slid in.
        /// </summary>
        public void StartGame()
        {
            //face
            oldDec = container.Find("OldDec");
            for (int i = 0; i < princess.childCount; i++)
            {
                string objName = princess.GetChild(i).name;
                string path = PlayerPrefs.GetString(objName, "1");
                StartCoroutine(ChangeSkin.LoadSprite(path, princess.GetChild(i).GetComponent<SpriteRenderer>()));
            }

            // The bound is childCount - 1, so the last cupcake child is not reskinned in this
            // loop.
            for (int i = 0; i < cupCake.childCount - 1; i++)
            {
                string objName = cupCake.GetChild(i).name;
                string path = PlayerPrefs.GetString(objName + "CupCake", "1");
                StartCoroutine(ChangeSkin.LoadSprite(path, cupCake.GetChild(i).GetComponent<SpriteRenderer>()));
            }

            //Load Second Bar
            for (int i = 0; i < secondIconParent.GetChild(0).childCount; i++)
            {
                // Each bar is walked to its own child count.
                for (int j = 0; j < secondIconParent.GetChild(0).GetChild(i).childCount; j++)
                {
                    addIconStickerListeners(secondIconParent.GetChild(0).GetChild(i).GetChild(j));
                }
            }

            Transform sugarParent = cupCake.Find("sugar");
            // The count, the per-index sprite keys and the "Position" keys are read together, so
            // sugar i uses "sugar"+i for its sprite and "sugar"+i+"Position" for its place.
            int sugarNum = PlayerPrefs.GetInt("sugarChidrens", 0);
            for (int i = 0; i < sugarNum; i++)
            {
                GameObject tempSugar = new GameObject("sugar" + i);
                tempSugar.transform.SetParent(sugarParent);

                SpriteRenderer sumSprite = tempSugar.AddComponent<SpriteRenderer>();

                StartCoroutine(ChangeSkin.LoadSprite(PlayerPrefs.GetString("sugar" + i, "sugar1"), sumSprite));
                // The layer is looked up by name; NameToLayer gives -1 when no layer has that
                // name.
                sumSprite.gameObject.layer = LayerMask.NameToLayer("captrue");
                sumSprite.transform.localPosition = PlayerPrefsX.GetVector3("sugar" + i + "Position", Vector3.zero);

                sumSprite.transform.localScale = Vector3.one;

            }



            bg.DOScale(1, 3);
            AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 3);
            AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 4.5f);
            AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 5.5f);

            container.GetChild(1).transform.DOLocalMoveY(-3.4f, 1).SetDelay(3);
            hu.transform.DOLocalMoveX(1.98f, 1.5f).SetDelay(4.5f);
            oldDec.transform.DOLocalMoveX(-0.07f, 1.5f).SetDelay(5.5f).OnComplete(() =>
            {
                // Shows the first bar (nextIndex 0 to 1); startPart plays for 2 seconds.
                NextSecondBars();
                hu.transform.GetChild(0).gameObject.SetActive(true);
                startPart.SetActive(true);
                this.StartCoroutine(DelayCallBack(2, () =>
                {
                    startPart.SetActive(false);
                }));
            });

        }

        /// <summary>
        /// Prepares every bar under the given icon layer. Each bar is first recorded in
        /// secondIconNameList. Next, a "delete" toggle is cloned into it as the first sibling and
        /// joined to that bar's ToggleGroup. Last, both images of each remaining icon are loaded.
        /// </summary>
        void loadIcon(int layer)
        {
            for (int i = 0; i < secondIconParent.GetChild(layer).childCount; i++)
            {
                secondIconNameList.Add(secondIconParent.GetChild(layer).GetChild(i));
            }
            for (int i = 0; i < secondIconParent.GetChild(layer).childCount; i++)
            {
                // On the first pass bar 0's first child is the template; after that, bar 0's first
                // child is the delete clone made on the first pass, so later clones copy it.
                GameObject deleteIcon = Instantiate(secondIconParent.GetChild(layer).GetChild(0).GetChild(0).gameObject);
                deleteIcon.name = "delete";
                deleteIcon.transform.SetParent(secondIconParent.GetChild(layer).GetChild(i));
                deleteIcon.transform.localScale = Vector3.one;
                deleteIcon.transform.SetAsFirstSibling();
                deleteIcon.GetComponent<Toggle>().group = deleteIcon.transform.parent.GetComponent<ToggleGroup>();
                StartCoroutine(ChangeSkin.LoadTexture(ChangeSkin.ResourceType.StreamingAssets, "delete.png", deleteIcon.transform.GetChild(0).GetComponent<Image>()));
                StartCoroutine(ChangeSkin.LoadTexture(ChangeSkin.ResourceType.StreamingAssets, "delete.png", deleteIcon.transform.GetChild(1).GetComponent<Image>()));
            }
            for (int i = 0; i < secondIconParent.GetChild(layer).childCount; i++)
            {
                // The bar name minus its last "_" suffix names the item; a name without "_" makes
                // Substring throw.
                string iconName = secondIconParent.GetChild(layer).GetChild(i).name.Substring(0, secondIconParent.GetChild(layer).GetChild(i).name.LastIndexOf("_"));
                // Starts at 1 because index 0 is now the delete toggle.
                for (int j = 1; j < secondIconNameList[i].childCount; j++)
                {
                    int iconIndex = int.Parse(secondIconNameList[i].GetChild(j).name.Substring(secondIconNameList[i].GetChild(j).name.LastIndexOf("_") + 1));
                    // For example, bar "hat_x" and icon "hat_3" under layer "L" give
                    // "L/hat/2/icon_hat_3.png".
                    string path = secondIconParent.GetChild(layer).name + "/" + iconName + "/2/" + "icon_" + iconName + "_" + iconIndex + ".png";
                    StartCoroutine(ChangeSkin.LoadTexture(ChangeSkin.ResourceType.StreamingAssets, path, secondIconParent.GetChild(layer).GetChild(i).GetChild(j).GetChild(0).GetComponent<Image>()));
                    StartCoroutine(ChangeSkin.LoadTexture(ChangeSkin.ResourceType.StreamingAssets, path, secondIconParent.GetChild(layer).GetChild(i).GetChild(j).GetChild(1).GetComponent<Image>()));
                }
            }

        }

        void addIconStickerListeners(Transform target)
        {
            target.GetComponent<ToolIconButton>().onClickEvent.AddListener(() =>
            {
                // SendMessage reaches ChangeSomeThing by name, even though it is private, on this
                // GameObject's components.
                SendMessage("ChangeSomeThing", target);

            });
        }

        /// <summary>
        /// Applies a clicked icon to the table slot named after its bar (bar name up to its last
        /// "_"). Delete on an empty slot does nothing. Delete on a filled slot slides the slot 7
        /// units right and clears its sprite when the slide ends. Any other icon loads
        /// "&lt;layer&gt;/&lt;item&gt;/1/&lt;item&gt;_&lt;N&gt;.png". It slides the slot in from
        /// the right only when the slot was empty, then offers the next-step button.
        /// </summary>
        void ChangeSomeThing(Transform go)
        {
            string objName = go.parent.name.Substring(0, go.parent.name.LastIndexOf("_"));
            Transform target = onTable.Find(objName);
            // Find returns null if onTable has no child of that name, and the GetComponent call
            // then throws.
            if (go.name == "delete" && target.GetComponent<SpriteRenderer>().sprite == null)
            {
                return;
            }
            if (go.name == "delete" && target.GetComponent<SpriteRenderer>().sprite != null)
            {
                BlockLayer.Show("BlockLayer2");
                BlockLayer.Remove();
                // The slide-out and the slide-in at 179 move by the same 7 units, so a slot that
                // is cleared and then refilled ends where it started.
                target.DOLocalMoveX(target.localPosition.x + 7, 1).OnComplete(() =>
                {
                    target.GetComponent<SpriteRenderer>().sprite = null;
                });
                // The next step is offered again only after a new icon is picked.
                LevelPageManager.Instance.uiController.btnNext.gameObject.SetActive(false);
                return;
            }
            // For an icon named "hat_3" this yields 3.
            string iconIndex = go.name.Substring(go.name.LastIndexOf("_") + 1);
            int iconIndexNum = int.Parse(iconIndex);
            string path = secondIconParent.GetChild(0).name + "/" + objName + "/1/" + objName + "_" + iconIndexNum + ".png";
            if (target.GetComponent<SpriteRenderer>().sprite == null)
            {
                target.DOLocalMoveX(target.localPosition.x - 7, 1).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    moveInPart.transform.position = target.position;
                    moveInPart.Play();
                });
            }
            // Called with loop true, so only every third pick makes a sound here.
            PlayRandomSounds(true);
            StartCoroutine(ChangeSkin.LoadSprite(path, target.GetComponent<SpriteRenderer>()));

            LevelPageManager.Instance.quanpingsmallParticle.transform.position = target.position;
            LevelPageManager.Instance.quanpingsmallParticle.Play();
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
            LevelPageManager.Instance.uiController.ShowNextStepBtn(() =>
            {
                // NextSecondBars returns false once all bars have been shown, which ends the
                // decorating stage.
                if (!NextSecondBars())
                {
                    HidePreBtn();
                    LevelPageManager.Instance.uiController.HideBottomSecondBar();
                    LevelPageManager.Instance.uiController.ShowShareBtn();
                    AudioManager.Instance.PlaySoundEffect("Vo/magic4", 1);

                    this.StartCoroutine(DelayCallBack(0.5f, () =>
                        {
                            var particals = container.Find("Partical");
                            for (int i = 0; i < particals.childCount; i++)
                            {
                                // Only the particle child at the chosen type's index is switched
                                // on; for type "2" that is child 1.
                                if (i == int.Parse(PlayerPrefs.GetString("ChooseType", "1")) - 1)
                                {
                                    particals.GetChild(i).gameObject.SetActive(true);
                                }
                                else
                                {
                                    particals.GetChild(i).gameObject.SetActive(false);
                                }
                            }
                            AudioManager.Instance.PlaySoundEffect("Vo/share");
                            BasePopUp.Show<SharePopUp>("SharePopUp");
                            LevelPageManager.Instance.uiController.ShowNextStepBtn(() =>
                            {
                                Loading.Create("MapPage");
                                // Substring(5) turns a scene name like "Level5" into 5; the stored
                                // lock value is raised to 5 only when it is below that number.
                                if (PlayerPrefs.GetInt("lockNum" + switchName, 1) < int.Parse(Application.loadedLevelName.Substring(5)))
                                {
                                    PlayerPrefs.SetInt("lockNum" + switchName, 5);
                                    PlayerPrefs.Save();
                                }
                                AddPlayLvTimes();
                                AudioManager.Instance.PlaySoundEffect("UI/button_close");
                                UnlockManager.instance.SaveLvCompleteCount();
                            });
                        }));
                    LevelPageManager.Instance.uiController.btnNext.gameObject.SetActive(false);

                }

            });
        }


        /// <summary>
        /// Reveals the forward (back-step) button with a pop. It returns early if the button is
        /// already visible, so repeated calls do not restart the tween. Touch input is off until
        /// the pop finishes. The negative x scale mirrors the button.
        /// </summary>
        public void ShowFowardStepBtn()
        {
            UITouchScale nextTouch = forwardButton.GetComponent<UITouchScale>();
            if (nextTouch != null)
            {
                if (nextTouch.gameObject.activeSelf)
                {
                    return;
                }
                nextTouch.gameObject.SetActive(true);
                GamePageManager.gamePageInstance.PlayQuanpingsmallParticleAt(nextTouch.transform.position);
                nextTouch.enabled = false;
                nextTouch.transform.DOScale(new Vector3(-0.8f, 0.8f, 0.8f), 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    nextTouch.enabled = true;
                });
            }

        }

        /// <summary>
        /// With loop true, calls 1 and 2 are silent and call 3 plays "magic1", punches the
        /// background and also plays a praise clip; the cycle then repeats. With loop false a
        /// praise clip plays on every call.
        /// </summary>
        private void PlayRandomSounds(bool loop = false)
        {
            bool playSound = true;
            soundNum++;
            if (loop && (soundNum % 3 != 0))
            {
                playSound = false;
            }
            if (loop && (soundNum % 3 == 0))
            {
                AudioManager.Instance.PlaySoundEffect("Vo/magic1");
                Vector3 punch = new Vector3(Random.Range(1.5f, 2), Random.Range(1.5f, 2), 0);
                bg.transform.DOScale(2.0f, 1.5f);
                // The punch runs with the scale-up; when the punch ends the background eases back
                // to scale 1.
                bg.transform.DOPunchScale(punch, Random.Range(1.7f, 2.2f), Random.Range(1, 2), 1).OnComplete(() => bg.transform.DOScale(1f, 0.2f));
            }

            if (playSound)
            {
                AudioManager.Instance.PlaySoundEffect("Vo/" + soundName[Random.Range(0, soundName.Length)]);
            }


        }

        /// <summary>
        /// Adds its own AudioSource on first use and stops any clip still playing, so voice lines
        /// never overlap. Resources.Load returns null when the path is missing, and Play then has
        /// no clip.
        /// </summary>
        private void PlayAudio(string audioName)
        {
            if (audioPlayer == null)
                audioPlayer = this.gameObject.AddComponent<AudioSource>();
            if (audioPlayer.isPlaying)
                audioPlayer.Stop();

            AudioClip audioClip = Resources.Load<AudioClip>(audioName);
            audioPlayer.clip = audioClip;
            audioPlayer.Play();
        }

        /// <summary>
        /// Shows the bar at nextIndex and advances it; returns false without change when no bars
        /// remain. Arriving at nextIndex 2 means bar 1 was just shown. At that point the forward
        /// button is rewired to step back, and it is revealed.
        /// </summary>
        bool NextSecondBars()
        {
            UITouchScale nextTouch = forwardButton.GetComponent<UITouchScale>();

            if (nextIndex >= secondIconNameList.Count)
                return false;

            if (nextIndex >= 0 && nextIndex <= 3)
                PlayAudio("Vo/" + decName[nextIndex]);

            LevelPageManager.Instance.uiController.ShowBottomSecondBar(secondIconNameList[nextIndex].GetComponent<RectTransform>());
            nextIndex++;
            if (nextIndex == 2)
            {
                // The old listeners are cleared first so repeated arrivals at index 2 do not stack
                // PreSecondBars calls.
                nextTouch.onTouchClick.RemoveAllListeners();
                nextTouch.onTouchClick.AddListener(() =>
                {
                    PreSecondBars();
                });
                this.ShowFowardStepBtn();
            }
            return true;
        }

        /// <summary>
        /// Steps back one bar by subtracting 2 and re-showing. For example, after bar 2, nextIndex
        /// is 3; it drops to 1, bar 1 is shown and it ends at 2. If it lands on 0, the back button
        /// is hidden because bar 0 is first.
        /// </summary>
        void PreSecondBars()
        {
            nextIndex -= 2;
            if (nextIndex == 0)
            {
                HidePreBtn();
            }
            NextSecondBars();
        }

        void HidePreBtn()
        {
            UITouchScale nextTouch = forwardButton.GetComponent<UITouchScale>();
            nextTouch.enabled = false;
            nextTouch.gameObject.SetActive(false);
            // Zero scale lets the next ShowFowardStepBtn pop grow from nothing.
            nextTouch.transform.localScale = Vector3.zero;
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }



        protected override void OnAllToolsDone()
        {

        }




        /// <summary>
        /// Input is blocked during the staged reveal: the pop image, then the tap prompt, then the
        /// decoration is hidden. Once the prompt has grown, it pulses between scales 90 and 110
        /// forever and input is released.
        /// </summary>
        IEnumerator EatingScence()
        {
            BlockLayer.Show("BlockLayer2");
            yield return new WaitForSeconds(1.5f);
            eatPicPop.SetActive(true);
            yield return new WaitForSeconds(0.2f);
            tapToEat.SetActive(true);
            yield return new WaitForSeconds(0.2f);
            oldDec.gameObject.SetActive(false);
            AudioManager.Instance.PlaySoundEffect("Vo/taptoeat");


            tapToEat.transform.DOScale(90f, 1f).OnComplete(() =>
            {
                tapToEat.transform.DOScale(110f, 1f).SetLoops(-1, LoopType.Yoyo);

                eatPicPop.SetActive(false);
                BlockLayer.Remove(0);
            });


        }


        /// <summary>
        /// Clears the painted canvas and hides botton, then celebrates. After 1 second it releases
        /// input, sets the next-step button to return to the map, and re-shows the pulsing tap
        /// prompt using its second frame. The eat picture's checker and canvas are reset half a
        /// second after that.
        /// </summary>
        public void Eating(RenderTexturePainter painter)
        {

            BlockLayer.Show("BlockLayer2");
            BlockLayer.Remove();

            painter.ClearCanvas();
            botton.gameObject.SetActive(false);
            AudioManager.Instance.PlaySoundEffect("Vo/eatagain");

            LevelPageManager.Instance.quanpingParticle.transform.position = Vector3.zero;
            LevelPageManager.Instance.quanpingParticle.Play();

            BlockLayer.Show("BlockLayer2");
            this.StartCoroutine(DelayCallBack(1f, () =>
            {
                this.StartCoroutine(DelayCallBack(0.5f, () =>
                {
                    eatPic.GetComponent<PaintCompleteChecker>().Reset();
                    eatPic.GetComponent<RenderTexturePainter>().ResetCanvas();
                }));

                BlockLayer.Remove(0);
                LevelPageManager.Instance.uiController.ShowNextStepBtn(() =>
                {
                    Loading.Create("MapPage");
                    // This writes the unsuffixed "lockNum" key; the share path writes "lockNum"
                    // plus the chosen type.
                    PlayerPrefs.SetInt("lockNum", 5);
                    AddPlayLvTimes();
                    AudioManager.Instance.PlaySoundEffect("UI/button_close");
                    UnlockManager.instance.SaveLvCompleteCount();
                });
                tapToEat.gameObject.SetActive(true);
                tapToEat.transform.GetChild(0).gameObject.SetActive(true);
                tapToEat.transform.localScale = Vector3.zero;
                eatPic.transform.GetChild(0).gameObject.SetActive(false);
                tapToEat.transform.DOScale(90f, 1f).OnComplete(() =>
                {
                    tapToEat.transform.DOScale(110f, 1.5f).SetLoops(-1, LoopType.Yoyo);

                });
                LevelPageManager.Instance.quanpingsmallParticle.transform.position = tapToEat.transform.position;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
                tapToEat.GetComponent<DisplaySpriteFrames>().displayIndex = 1;
            }));
        }

        /// <summary>
        /// Brings botton back and shrinks the prompt away. DOKill stops its endless yoyo pulse
        /// before hiding it, and the eat picture's overlay child is then shown again.
        /// </summary>
        public void tapToEatButton()
        {
            botton.gameObject.SetActive(true);
            tapToEat.transform.GetChild(0).gameObject.SetActive(false);

            tapToEat.transform.DOScale(0, 1).OnComplete(() =>
            {
                tapToEat.transform.DOKill();
                tapToEat.gameObject.SetActive(false);
                AudioManager.Instance.PlaySoundEffect("UI/button_close");
                eatPic.transform.GetChild(0).gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Counts finished plays; MapPageManager reads this counter to decide when to ask for a
        /// rating.
        /// </summary>
        public void AddPlayLvTimes()
        {
            PlayerPrefs.SetInt("play_lv_times", GetPlayLvTimes() + 1);
            PlayerPrefs.Save();
        }

        public int GetPlayLvTimes()
        {
            return PlayerPrefs.GetInt("play_lv_times", 0);
        }

  
    }
}
