/*
 * Runs a baking mini-game as a chain of drag steps: flour, sugar, egg, the plate's piece,
 * stirring, pouring into cups, then the oven. Awake finds the pieces under make and adds
 * bowlCollider as a target on the dragged tools. It wires flour and sugar to PutFlourIn and routes
 * the others through SendMessage to the method named after the object plus DragTool. Each step
 * plays tweens and sounds, then slides in the next tool, shows a hand hint and enables that tool's
 * UGUIDrag, so each step is unlocked by the one before. Baking ends with three oven buttons, a
 * progress bar, a PlayerPrefs unlock and a load of MapPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Level3
{
    public class GameViewController : BaseGameViewController
    {
        /// <summary>
        /// Children are looked up by name in Awake. Transform.Find returns null for a missing name,
        /// and that null fails at its first use.
        /// </summary>
        public Transform make;
        /// <summary>
        /// Added as a target to each ingredient tool, so dropping one over the bowl fires its hover
        /// event.
        /// </summary>
        public Collider2D bowlCollider;
        private Transform egg;
        private Transform brokeEgg;
        private Transform sugar;
        private Transform plate;
        private  Transform bowl;
        private Transform flour;
        private Transform saiSai;
        private Transform cupCakeBowl;
        private Transform huHu;
        private Transform oven;
        public ParticleSystem flourPartical;
        public ParticleSystem sugarPartical;
        public ProgressIndicator progress;
        [Space]
        private string[] decorationSoundName = { "great", "welldone", "cool", "wonderful" };

        private int soundNum;
        private string[] soundName = { "great","cool", "wonderful", "welldone", "greatjob" };

        private Transform bg2;
        private string switchName;
        private int switchIndex;
        public GameObject bgPart;
        public GameObject baking;
        void Awake()
        {
            // ChooseType is stored as text. The default "1" gives switchIndex 0, and switchName
            // later forms the unlock key, e.g. "2" gives lockNum2. int.Parse throws if the stored
            // text is not a whole number.
            switchName = PlayerPrefs.GetString("ChooseType", "1");
            switchIndex = int.Parse(switchName) - 1;
            egg = make.Find("Egg");
            brokeEgg = make.Find("BrokeEgg");
            sugar = make.Find("Sugar");
            plate = make.Find("Plate");
            bowl = make.Find("Bowl");
            flour = make.Find("Flour");
            saiSai = make.Find("SaiSai");
            cupCakeBowl = make.Find("CupCakeBowl");
            huHu = make.Find("HuHu");
            oven = make.Find("Oven");
            // Index 2 of the plate is its draggable piece, not the plate itself. The bowl is
            // absent from this list because it is the target, not a tool dropped on it.
            List<Transform> needs = new List<Transform>() { egg, sugar, plate.GetChild(2), flour, saiSai, cupCakeBowl };
            foreach (var item in needs)
            {
                addColliders(item);
            }
            // Flour pours into bowl child 1 and then brings in sugar; sugar pours into child 2 and
            // then brings in the egg.
            flour.GetComponent<CollisionTriggerTool>().onHoverCollisionsEvt.AddListener(() =>
            {
                PutFlourIn(flour.GetComponent<CollisionTriggerTool>(), 1, flourPartical, sugar);
            });
            sugar.GetComponent<CollisionTriggerTool>().onHoverCollisionsEvt.AddListener(() =>
            {
                PutFlourIn(sugar.GetComponent<CollisionTriggerTool>(), 2, sugarPartical, egg);
            });
            // These go through SendMessage, so each object's name must match a method here, e.g.
            // an object named Egg reaches EggDragTool.
            List<Transform> toolConfigures = new List<Transform>() { egg, plate.GetChild(2), saiSai, cupCakeBowl, bowl };
            foreach (var item in toolConfigures)
            {
                addListeners(item);
            }
        }

        void addListeners(Transform target)
        {
            // The method name is fixed when the listener is added. SendMessage calls every method
            // of that name on this GameObject's components with tool as the argument, and logs an
            // error if none exists.
            string funcName = target.name + "DragTool";
            CollisionTriggerTool tool = target.GetComponent<CollisionTriggerTool>();
            tool.onHoverCollisionsEvt.AddListener(() =>
            {
                SendMessage(funcName, tool);
            });
        }
        void addColliders(Transform tool)
        {
            tool.GetComponent<CollisionTriggerTool>().AddCollider(bowlCollider);
        }
        /// <summary>
        /// bg returns to scale 1 over 2s before the table grows. The two bag_in sounds are delayed
        /// 4s and 5s to match the bowl and flour slide-ins. Only after the flour lands is its drag
        /// enabled, with a hint toward the bowl.
        /// </summary>
        public void StartGame()
        {
            bg.DOScale(1f, 2f).OnComplete(()=> {
                ChangeBG();
            });
            AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 4f);
            AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 5f);
            bowl.DOLocalMoveX(0, 1f).SetEase(Ease.OutBack).SetDelay(4f);
            flour.DOLocalMoveX(200, 1f).SetEase(Ease.OutBack).SetDelay(5f).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect("Vo/17", 1, 0);
                ShowHandTip(flour.position, bowl.position, 1f);
                flour.GetComponent<UGUIDrag>().enabled = true;
            });
        }
        void ChangeBG()
        {
            Transform table = container.Find("BackGround"+"/table");
            table.DOScaleY(1f, 1f);
            AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 0);
        }
        void PlayRandomSounds(bool loop = false)
        {
            bool play = true;
            // With loop set, praise plays only when soundNum is a multiple of 3. Nothing in
            // this class changes soundNum, so it stays at 0 and praise always plays.
            if (loop && (soundNum % 3 != 0))
            {
                play = false;
            }
            if (play)
            {
                AudioManager.Instance.PlaySoundEffect("Vo/" + soundName[UnityEngine.Random.Range(0, soundName.Length)], 1, 0f);
            }
        }


        /// <summary>
        /// index picks the bowl child that rises and grows over 3s, matching the tool's bob of 10
        /// loops of 0.3s. The tool then returns, leaves to world x 10, and
        /// ChangeToolScaleAndShowNext brings in nextTool. Both callers pass a tool.
        /// </summary>
        void PutFlourIn(CollisionTriggerTool tool, int index, ParticleSystem partical,Transform nextTool=null)
        {
            tool.SetDragEnable(false);
            // bg zooms to 2x over 1.5s, then back to 1x starting at 3s. bgPart is shown for that
            // window and hidden when the zoom-out completes; EggDragTool and BowlDragTool repeat
            // this pattern.
            bg.transform.DOScale(2, 1.5f);
            bg.transform.DOScale(1, 1.5f).SetDelay(3f).OnComplete(()=> {
                bgPart.SetActive(false);
            });
            bgPart.SetActive(true);
            AudioManager.Instance.PlaySoundEffect("Vo/powder", 1, 0f);
            HideHandTip();
            bowl.GetChild(index).DOLocalMoveY(20, 3f);
            bowl.GetChild(index).DOScale(1, 3f);
            tool.transform.DOMove(new Vector3(1.1f, 0.4f, 0f), 0.2f).OnComplete(delegate{
                tool.transform.DOMove(new Vector3(1.1f, 0.6f, 0f), 0.3f).SetLoops(10).SetEase(Ease.Linear).OnComplete(delegate{
                    AudioManager.Instance.StopSoundEffect("Vo/powder");
                    AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 0f);
                    tool.drager.BackPosition();
                    partical.gameObject.SetActive(false);
                    tool.transform.DOMoveX(10, 1f).SetDelay(0.5f).OnComplete(() =>
                    {
                        // The same full-screen particle instance is played by every step here, so
                        // it is moved back to the origin before each play.
                        LevelPageManager.Instance.quanpingParticle.transform.position = Vector3.zero;
                        LevelPageManager.Instance.quanpingParticle.Play();
                        AudioManager.Instance.PlaySoundEffect("UI/shiny");
                        ChangeToolScaleAndShowNext(nextTool);
                    });
                });
                // Runs right after the bob tween is created, so the particle shows for the whole
                // pour and is turned off in that tween's completion.
                partical.gameObject.SetActive(true);
            });
        }
        /// <summary>
        /// The egg drops twice: two 0.5s loops, matched by egg_bowl sounds at 0s and 0.5s. It then
        /// centres over the bowl, switches frame and fades while BrokeEgg flashes for about 1s.
        /// Afterwards bowl child 3 appears, both egg objects are destroyed, and the plate slides to
        /// x 200 with its piece's drag enabled.
        /// </summary>
        void EggDragTool(CollisionTriggerTool tool)
        {
            tool.SetDragEnable(false);
            bg.transform.DOScale(2, 1.5f);
            bg.transform.DOScale(1, 1.5f).SetDelay(3f).OnComplete(() => {
                bgPart.SetActive(false);
            });
            bgPart.SetActive(true);
            HideHandTip();
            tool.transform.DOLocalMove(new Vector3(140, -160, 0), 0.2f);

            AudioManager.Instance.PlaySoundEffect("Vo/egg_bowl", 1, 0f);
            AudioManager.Instance.PlaySoundEffect("Vo/egg_bowl", 1, 0.5f);
            tool.transform.DOLocalMoveY(-160 + 20, 0.5f).SetLoops(2).SetEase(Ease.Linear).OnComplete(delegate ()
            {
                tool.transform.DOLocalMove(new Vector3(0, -60, 0), 0.5f).OnComplete(() =>
                {
                    tool.GetComponent<DisplaySpriteFrames>().displayIndex = 1;
                    tool.GetComponent<Image>().DOFade(0, 0.2f);
                    AudioManager.Instance.PlaySoundEffect("Vo/egg_crack", 1, 0f);
                    brokeEgg.GetComponent<Image>().DOFade(1, 0.2f);
                    brokeEgg.GetComponent<Image>().DOFade(0, 0.2f).SetDelay(1).OnComplete(() =>
                    {
                        bowl.GetChild(3).GetComponent<Image>().DOFade(1, 0.01f);
                        // From here the egg and brokeEgg fields refer to destroyed objects, so no
                        // later step may use them.
                        Destroy(egg.gameObject);
                        Destroy(brokeEgg.gameObject);
                        PlayRandomSounds(false);
                        AudioManager.Instance.PlaySoundEffect("Vo/movein", 1, 1f);
                        ChangeToolScale(bowl, () =>
                        {
                            LevelPageManager.Instance.quanpingParticle.transform.position = Vector3.zero;
                            LevelPageManager.Instance.quanpingParticle.Play();
                            AudioManager.Instance.PlaySoundEffect("UI/shiny");
                            plate.DOLocalMoveX(200, 1f).OnComplete(() =>
                            {
                                ChangeToolScale(plate, () =>
                                {
                                    ShowHandTip(plate.position, bowl.position, 1f);
                                    plate.GetComponentInChildren<UGUIDrag>().enabled = true;

                                });
                            });
                        });
                    });
                });

            });
        }

        /// <summary>
        /// Reached through SendMessage for the plate's piece. It jumps into the bowl, bowl child 4
        /// appears and the piece is destroyed 0.02s later. The plate then leaves to x 700 before
        /// saiSai is brought in.
        /// </summary>
        void ButterDragTool(CollisionTriggerTool tool)
        {
            tool.SetDragEnable(false);
            HideHandTip();
            AudioManager.Instance.PlaySoundEffect("Vo/butter");
            tool.transform.DOJump(bowl.position, 1f, 1, 0.5f).OnComplete(() =>
            {
                bowl.GetChild(4).GetComponent<Image>().DOFade(1, 0.01f);
                Destroy(tool.gameObject, 0.02f);

                LevelPageManager.Instance.quanpingParticle.transform.position = Vector3.zero;
                LevelPageManager.Instance.quanpingParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");

                PlayRandomSounds(false);
                plate.DOLocalMoveX(700, 1f).OnComplete(() =>
                {
                    ChangeToolScaleAndShowNext(saiSai);
                    // The bowl pulse (1.2s), the slide (1s) and saiSai's pulse (1.2s) take 3.4s,
                    // so this prompt lands just after the hint appears.
                    AudioManager.Instance.PlaySoundEffect("Vo/18", 1, 3.5f);
                });
            });
        }

        /// <summary>
        /// Pulses the bowl, slides tool to local x 200 and pulses it. Then it shows a hint from
        /// tool to bowl and enables the first UGUIDrag on the tool or its children, so tool must
        /// not be null.
        /// </summary>
        void ChangeToolScaleAndShowNext(Transform tool)
        {
            AudioManager.Instance.PlaySoundEffect("Vo/movein");
            ChangeToolScale(bowl, () =>
            {
                AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 0f);
                tool.DOLocalMoveX(200, 1f).OnComplete(() =>
                {
                    ChangeToolScale(tool, () =>
                    {
                        ShowHandTip(tool.position, bowl.position, 1f);
                        tool.GetComponentInChildren<UGUIDrag>().enabled = true;
                    });
                });
            }
            );
        }

        /// <summary>
        /// Unlike the other steps, this advances the mix by one small step per hover event. Each
        /// call lowers bowl children 1 to 3 by 0.005 alpha and raises child 5 by 0.01. Once child 5
        /// is full, each call raises child 6 by 0.01; from zero that is about 100 calls each. After
        /// child 6 is full, each call cross-fades child 4 out and child 7 in by 0.005, about 200
        /// more calls, and the callback finishes the step.
        /// </summary>
        void SaiSaiDragTool(CollisionTriggerTool tool)
        {
            // Children 1, 2 and 3 are the layers shown by the flour, sugar and egg steps. With no
            // second image, ChangeMixPic only fades them, stopping at 0.
            for (int i = 1; i < 4; i++)
            {
                ChangeMixPic(bowl.GetChild(i).GetComponent<Image>());
            }
            Color ForAlpha = bowl.GetChild(5).GetComponent<Image>().color;
            Color BackAlpha = bowl.GetChild(6).GetComponent<Image>().color;
            ForAlpha.a += 0.01f;
            bowl.GetChild(5).GetComponent<Image>().color = ForAlpha;
            if (ForAlpha.a >= 1)
            {
                ForAlpha.a = 1;
                BackAlpha.a += 0.01f;
                BackAlpha.a = BackAlpha.a >= 1 ? 1 : BackAlpha.a;
                bowl.GetChild(6).GetComponent<Image>().color = BackAlpha;
            }
            if (BackAlpha.a >= 1)
            {
                ChangeMixPic(bowl.GetChild(4).GetComponent<Image>(), bowl.GetChild(7).GetComponent<Image>(), () =>
                {
                    // Disabling drag ends the stirring. The bowl then pulses, shrinks to 0.6,
                    // moves aside and becomes the tool dragged onto the cups once cupCakeBowl
                    // arrives.
                    tool.SetDragEnable(false);
                    tool.drager.BackPosition();
                    tool.transform.DOLocalMoveX(700, 1f);
                    AudioManager.Instance.PlaySoundEffect("Vo/bag_in");
                    LevelPageManager.Instance.quanpingParticle.transform.position = Vector3.zero;
                    LevelPageManager.Instance.quanpingParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny");
                    ChangeToolScale(bowl, () =>
                    {
                        bowl.DOScale(0.6f, 0.5f);
                        bowl.DOLocalMove(new Vector3(130, -115, 0), 0.5f);
                        AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 0f);
                        cupCakeBowl.DOLocalMoveX(0, 1f).SetDelay(0.5f).OnComplete(() =>
                        {
                            AudioManager.Instance.PlaySoundEffect("Vo/19", 1, 0);
                            ShowHandTip(bowl.position, cupCakeBowl.position, 1f);
                            bowl.GetComponent<UGUIDrag>().enabled = true;
                        });
                    });
                });
            }
        }

        /// <summary>
        /// The hovered collider's parent is the cup being filled. Its name, "1" to "4", places huHu
        /// and the bowl on a 2 by 2 grid; any other name leaves them where they are. BlockLayer
        /// covers input until huHu's 2s fade ends, when drag is re-enabled and the bowl goes back
        /// for the next cup.
        /// </summary>
        void BowlDragTool(CollisionTriggerTool tool)
        {
            tool.SetDragEnable(false);
            bg.transform.DOScale(2, 0.5f);
            bg.transform.DOScale(1, 0.5f).SetDelay(1f).OnComplete(() => {
                bgPart.SetActive(false);
            });
            bgPart.SetActive(true);
            AudioManager.Instance.PlaySoundEffect("Vo/pour_batter", 1, 0f);
            BlockLayer.Show("BlockLayer2");
            HideHandTip();
            tool.currentCollider.transform.parent.GetComponent<Image>().DOFade(1, 1f);
            huHu.GetComponent<Image>().DOFade(1, 1f);
            huHu.GetComponent<Image>().DOFade(0, 1f).SetDelay(1f).OnComplete(() =>
            {
                tool.SetDragEnable(true);
                tool.drager.BackPosition();

                BlockLayer.Remove();
            });
            switch (tool.currentCollider.transform.parent.name)
            {
                case "1":
                    huHu.DOLocalMove(new Vector3(-75, -135, 0), 0.2f);
                    bowl.DOLocalMove(new Vector3(15, 10, 0), 0.2f);
                    break;
                case "2":
                    huHu.DOLocalMove(new Vector3(80, -135, 0), 0.2f);
                    bowl.DOLocalMove(new Vector3(170, 10, 0), 0.2f);
                    break;
                case "3":
                    huHu.DOLocalMove(new Vector3(-75, -225, 0), 0.2f);
                    bowl.DOLocalMove(new Vector3(15, -80, 0 ), 0.2f);
                    break;
                case "4":
                    huHu.DOLocalMove(new Vector3(80, -225, 0), 0.2f);
                    bowl.DOLocalMove(new Vector3(170, -80, 0), 0.2f);
                    break;
                default:
                    break;
            }
            // The true flag disables this cup's collider; the callback runs once every cup collider
            // is removed. It fades the batter, child 5, and hands off to the oven.
            tool.RemoveCurrentCollider(() =>
            {
                tool.transform.GetChild(5).GetComponent<Image>().DOFade(0, 1f).SetDelay(1).OnComplete(() =>
                {
                    AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 0f);
                    AudioManager.Instance.PlaySoundEffect("Vo/bag_in", 1, 0.6f);
                    tool.transform.DOLocalMoveX(700, 1f);
                    cupCakeBowl.DOLocalMoveX(700, 1f).SetDelay(0.6f).OnComplete(() =>
                    {
                        OvenIn();
                        // btn is declared inside the loop so each listener keeps its own button. A
                        // lambda capturing i would see only its final value. Children 3, 4 and 5
                        // are the buttons that OvenIn raises.
                        for (int i = 0; i < 3; i++)
                        {
                            Transform btn = oven.GetChild(i + 3);
                            btn.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                TurnButton(btn);
                            });
                        }
                    });
                });
            }, true);
        }
        /// <summary>
        /// Shows oven children 0 and 1 and raises buttons 3 to 5 to y 255, with three clicks 0.2s
        /// apart to match. After 1s it slides cupCakeBowl back in with drag and raycasts enabled,
        /// so it can be dropped into the oven.
        /// </summary>
        void OvenIn()
        {
            oven.GetChild(0).gameObject.SetActive(true);
            oven.GetChild(1).gameObject.SetActive(true);
            oven.GetChild(3).DOLocalMoveY(255, 1f).SetEase(Ease.OutBack);
            oven.GetChild(4).DOLocalMoveY(255, 1f).SetEase(Ease.OutBack);
            oven.GetChild(5).DOLocalMoveY(255, 1f).SetEase(Ease.OutBack);
            cupCakeBowl.DOLocalMoveX(0, 1f).SetDelay(1).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect("Vo/20", 1, 0);
                cupCakeBowl.GetComponent<UGUIDrag>().enabled = true;
                cupCakeBowl.GetComponent<Image>().raycastTarget = true;
            });
            AudioManager.Instance.PlaySoundEffect("UI/button_close");
            AudioManager.Instance.PlaySoundEffect("UI/button_close", 1, 0.2f);
            AudioManager.Instance.PlaySoundEffect("UI/button_close", 1, 0.4f);
        }

        /// <summary>
        /// Turning off raycasts keeps a button from being clicked again. A button named Start bakes
        /// at once. Any other spins 270 degrees: Red then returns the oven to scale 1 at the origin
        /// and enables child 5, while the rest enable child 4.
        /// </summary>
        void TurnButton(Transform btn)
        {
            btn.GetComponent<Image>().raycastTarget = false;
            AudioManager.Instance.PlaySoundEffect("UI/button_close");
            LevelPageManager.Instance.uiController.HideHandClickTip();
            if (btn.name == "Start")
            {
                OvenWork();
            }
            else
            {
                btn.DOLocalRotate(new Vector3(0, 0, -270), 1f, RotateMode.FastBeyond360).OnComplete(() =>
                {
                    if (btn.name == "Red")
                    {
                        oven.DOScale(1, 1.5f);
                        oven.DOLocalMove(Vector3.zero, 1.5f).OnComplete(() =>
                        {
                            oven.GetChild(5).GetComponent<Button>().enabled = true;
                            LevelPageManager.Instance.uiController.ShowHandClickTip(oven.GetChild(5).position);
                        });

                    }
                    else
                    {
                        oven.GetChild(4).GetComponent<Button>().enabled = true;
                        LevelPageManager.Instance.uiController.ShowHandClickTip(oven.GetChild(4).position);
                    }
                });
            }
        }
        /// <summary>
        /// Child 6 fades in over 3s while ShowOvenProgress fills the bar over the same 3s. The
        /// fade-out waits 3s, so its completion marks the end of baking. Then children 1 and 2 swap
        /// back, each DisplaySpriteFrames under cupCakeBowl gets index 1, and the tray moves into
        /// the oven. 0.6s later the scene zooms to 1.3x over 3s before loading MapPage.
        /// </summary>
        void OvenWork()
        {
            AudioManager.Instance.PlaySoundEffect("Vo/oven_work");
            AudioManager.Instance.PlaySoundEffect("Vo/oven_work",1,2);
            baking.SetActive(true);
            oven.GetChild(6).GetComponent<Image>().DOFade(1, 3);
            StartCoroutine(ShowOvenProgress());
            oven.GetChild(6).GetComponent<Image>().DOFade(0.0f, 0.3f).SetDelay(3).OnComplete(() => {
                AudioManager.Instance.StopSoundEffect("Vo/oven_work");
                AudioManager.Instance.PlaySoundEffect("Vo/oven_ready");
                PlayRandomSounds();
                oven.GetChild(1).gameObject.SetActive(true);
                oven.GetChild(2).gameObject.SetActive(false);
                baking.SetActive(false);
                foreach (var item in cupCakeBowl.GetComponentsInChildren<DisplaySpriteFrames>())
                {
                    item.displayIndex = 1;
                }
                // The tray was scaled to 0.7 in CupCakeBowlDragTool, so its scale is reset to 1
                // under its new parent.
                cupCakeBowl.SetParent(oven);
                cupCakeBowl.DOLocalMove(new Vector3(0,-157,0), 0.3f);
                cupCakeBowl.localScale = Vector3.one ;
                StartCoroutine(DelayCallBack(0.6f, () => {
                    LevelPageManager.Instance.quanpingParticle.transform.position = Vector3.zero;
                    LevelPageManager.Instance.quanpingParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny");
                    AudioManager.Instance.PlaySoundEffect("Vo/share");
                    AudioManager.Instance.PlaySoundEffect("Vo/magic1");
                    container.DOScale(1.3f, 3);
                    make.DOScale(1.3f, 3).OnComplete(()=> {
                        // Loading starts before the unlock write. The level number is the scene
                        // name after its first five characters, e.g. a scene named Level3 gives 3.
                        // When the stored lockNum for this choice is below that number, it is set
                        // to the fixed value 3 and saved.
                        Loading.Create("MapPage");
                        if (PlayerPrefs.GetInt("lockNum"+switchName,1) < int.Parse(Application.loadedLevelName.Substring(5)))
                        {
                            PlayerPrefs.SetInt("lockNum" + switchName, 3);
                            PlayerPrefs.Save();
                        }
                    });
                }));
            });
        }
        /// <summary>
        /// Fills the bar in proportion to time passed, e.g. after 1.5s it reads 0.5. Time is summed
        /// once per fixed-update wait and the loop stops at 3s. The bar is then set to exactly 1
        /// and hidden 0.1s later.
        /// </summary>
        IEnumerator ShowOvenProgress()
        {
            progress.showProgress("oven");

            var i = 0f;
            while (i < 3f)
            {
                i += Time.deltaTime;
                progress.setProgress("oven",  i / 3f);
                yield return new WaitForFixedUpdate();            
            }
            progress.setProgress("oven", 1);
            yield return new WaitForSeconds(0.1f);
            progress.hideProgress();
        }
        /// <summary>
        /// The tray shrinks to 0.7 and, after its 0.3s move, is parented under oven child 0 while
        /// child 2 replaces child 1. The oven meanwhile zooms to 2x and moves; when it arrives,
        /// child 3's Button is enabled with a click hint, starting the chain in TurnButton.
        /// </summary>
        void CupCakeBowlDragTool(CollisionTriggerTool tool)
        {
            tool.SetDragEnable(false);
            tool.transform.DOScale(0.7f, 0.3f);
            tool.transform.DOLocalMove(new Vector3(-17, -56, 0), 0.3f).OnComplete(() => {
                tool.transform.SetParent(oven.GetChild(0));
                oven.GetChild(2).gameObject.SetActive(true);
                oven.GetChild(1).gameObject.SetActive(false);
            });
            oven.DOScale(2,1.5f).SetDelay(0.3f);
            oven.DOLocalMove(new Vector3(320, -470, 0),1.5f).SetDelay(0.3f).OnComplete(() => {
                LevelPageManager.Instance.uiController.ShowHandClickTip(oven.GetChild(3).position);
                oven.GetChild(3).GetComponent<Button>().enabled = true; 
                AudioManager.Instance.PlaySoundEffect("Vo/21", 1, 0);
            });
        }
        void HideHandTip()
        {
            LevelPageManager.Instance.uiController.HideHandTip();
        }
        void ShowHandTip(Vector3 start, Vector3 end, float time)
        {
            LevelPageManager.Instance.uiController.ShowHandTip(start, end, time);
        }
        /// <summary>
        /// Three 0.3s yoyo loops go up, down and up, ending at 1.2, so a fourth tween restores the
        /// scale saved before the pulse began. callBack runs after the 1.2s total.
        /// </summary>
        void ChangeToolScale(Transform target, System.Action callBack = null)
        {
            Vector3 originScal = target.localScale;
            target.transform.DOScale(1.2f, 0.3f).SetLoops(3, LoopType.Yoyo).OnComplete(delegate
            {
                target.transform.DOScale(originScal, 0.3f).OnComplete(()=> {
                    if (callBack != null)
                    {
                        callBack();
                    }
                });
            });
        }

        /// <summary>
        /// One step of a cross-fade, meant for repeated calls. sp1 loses 0.005 alpha, stopping at
        /// 0, and sp2 gains 0.005. Once sp2 reaches 1 it is held there and callBack runs, on that
        /// call and on every later call. Passing sp2 therefore needs a non-null callBack.
        /// </summary>
        void ChangeMixPic(Image sp1, Image sp2 = null,System.Action callBack = null)
        {
            Color colorFor = sp1.color;
            colorFor.a -= 0.005f;
            if (colorFor.a <= 0f)
            {
                colorFor.a = 0;
            }
            sp1.color = colorFor;
            if (sp2 == null)
            {
                return;
            }
            Color colorBack = sp2.color;
            colorBack.a += 0.005f;
            if (colorBack.a >= 1f)
            {
                colorFor.a = 0;
                colorBack.a = 1;
                callBack();
            }
            sp2.color = colorBack;

        }
        protected override void OnGameDone()
        {
            base.OnGameDone();
        }


        protected override void OnAllToolsDone()
        {
        }
    }
}
