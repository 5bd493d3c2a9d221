/*
 * Turns screen taps into bites: each tap draws on every painter canvas and its
 * PaintCompleteChecker. Once a checker's progress reaches completeRate, the children of parent are
 * hidden and the painter goes to the level's game view controller. This object then deactivates
 * itself. Taps also raise comboLevel, which Update lowers every 0.2 seconds and maps to how many
 * of five rainbow sprites are faded in. Every tenth tap spawns a gem that jumps out and can be
 * tapped to fly to botton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using System;

/// <summary>
///  17-12-27
/// 棉花糖类
/// </summary>
public class EatCotton : MonoBehaviour
{
    /// <summary>
    /// 画布
    /// </summary>
    public RenderTexturePainter[] painterCanvas;
    /// <summary>
    /// 使用的笔
    /// </summary>
    public Texture2D penTex;
    /// <summary>
    /// Copied into each painter's brushScale in Start; later changes do not reach the painters.
    /// </summary>
    public float penScale = 0.3f;
    /// <summary>
    /// 多少算完成的阈值
    /// </summary>
    public float completeRate = 0.9f;
    /// <summary>
    /// 特效
    /// </summary>
    public ParticleSystem click;
    /// <summary>
    /// 点击次数
    /// </summary>
    int tapCount;
    public Transform parent;
    //增加钻石
    public GameObject gem;
    public Transform botton;
    /// <summary>
    /// Counts all gems spawned; every third plays an extra sound except at multiples of 10, so 3
    /// and 6 do but 30 does not.
    /// </summary>
    int diamondNum;
    /// <summary>
    /// 爆炸特效
    /// </summary>
    public ParticleSystem boom;
    public GameObject lizi;
    public ParticleSystem fire;
    //音效
    string[] decorationSoundName = new string[] { "yummy", "tasty", "sweet", "delicious" };

    /// <summary>
    /// Pen texture is replaced only when penTex is assigned; otherwise each painter keeps its own.
    /// </summary>
    void Start()
    {
        time = 0;
        for (int i = 0; i < painterCanvas.Length; i++)
        {
            painterCanvas[i].brushScale = penScale;
            painterCanvas[i].penTex = penTex != null ? penTex : painterCanvas[i].penTex;
        }

    }

    /// <summary>
    /// Lets the Vo/17 line play once per climb to the top band; re-armed only when a tick lands in
    /// 8-10.
    /// </summary>
    bool _isPlay17 = true;
    bool _openRainBow = true;
    float time;
    void Update()
    {
        // Every 0.2 seconds comboLevel drops by one, so taps must outpace this decay to keep rainbows
        // lit.
        time += Time.deltaTime;
        if (time >= .2f)
        {
            time = 0;
            // comboLevel: 2-4 shows one rainbow, 5-7 two, 8-10 three, 11-13 four, 14 all
            // five plus particles. A value of 1 matches no band and leaves rainbows as they are.
            comboLevel--;
            if (comboLevel <= 0)
            {
                comboLevel = 0;
                closeRainBow(rainBow);
                lizi.SetActive(false);
            }
            else if (comboLevel >= 2 && comboLevel <= 4)
            {
                openRainBow(rainBow);
                closeRainBow(rainBow1);
                lizi.SetActive(false);
            }
            else if (comboLevel >= 5 && comboLevel <= 7)
            {
                openRainBow(rainBow);
                openRainBow(rainBow1);
                closeRainBow(rainBow2);
                lizi.SetActive(false);
            }
            else if (comboLevel >= 8 && comboLevel <= 10)
            {
                openRainBow(rainBow);
                openRainBow(rainBow1);
                openRainBow(rainBow2);
                closeRainBow(rainBow3);
                lizi.SetActive(false);
                _isPlay17 = true;
            }
            else if (comboLevel >= 11 && comboLevel <= 13)
            {
                openRainBow(rainBow);
                openRainBow(rainBow1);
                openRainBow(rainBow2);
                openRainBow(rainBow3);
                closeRainBow(rainBow4);
                lizi.SetActive(false);
            }
            else if (comboLevel >= 14)
            {
                openRainBow(rainBow);
                openRainBow(rainBow1);
                openRainBow(rainBow2);
                openRainBow(rainBow3);
                openRainBow(rainBow4);
                lizi.SetActive(true);
                if (_isPlay17)
                {
                    AudioManager.Instance.PlaySoundEffect("Vo/17");
                    _isPlay17 = false;
                }
                // Clamps after decay, so taps that pushed the level to 20 between ticks end at 14
                // here, not 19.
                comboLevel = 14;
            }
            // Checked after the decrement, so the sound fires when comboLevel falls onto 2 or 8 during
            // decay.
            if (comboLevel == 2)
            {
                AudioManager.Instance.PlaySoundEffect("Vo/rainbow", 0.5f);
            }
            else if (comboLevel == 5)
            {
            }
            else if (comboLevel == 8)
            {
                AudioManager.Instance.PlaySoundEffect("Vo/rainbow", 0.5f);
            }
            else if (comboLevel == 11)
            {
            }
        }
        // Decay above keeps running while the pointer is over UI; only tap handling is skipped.
        if (InputUtil.CheckMouseOnUI()) return;
        if (Input.GetMouseButtonDown(0))
        {
            ClickTool();
            tapCount++;
            // With one decrement per 0.2 s, eight taps in one second net +3.
            comboLevel++;
            // The counter restarts at ten, so gems come every 10 taps whatever the combo.
            if (tapCount == 10)
            {
                tapCount = 0;
                InsGem();
                AudioManager.Instance.PlaySoundEffect("Vo/" + decorationSoundName[UnityEngine.Random.Range(0, decorationSoundName.Length)]);
            }
            //特效停留到点击的地方
            click.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            click.Play();
        }
    }

    int comboLevel;

    public GameObject rainBow;
    public GameObject rainBow1;
    public GameObject rainBow2;
    public GameObject rainBow3;
    public GameObject rainBow4;

    /// <summary>
    /// The object must carry a SpriteRenderer, whose alpha goes to 1 over 0.5 s; Update calls this
    /// on every tick while the band holds.
    /// </summary>
    private void openRainBow(GameObject rainbow)
    {
        rainbow.GetComponent<SpriteRenderer>().DOFade(1, .5f).OnComplete(() =>
        {
            for (int i = 0; i < AudioManager.Instance.gameObject.transform.childCount; i++)
            {
            }
        });
    }

    private void closeRainBow(GameObject rainbow)
    {
        rainbow.GetComponent<SpriteRenderer>().DOFade(0, .5f).OnComplete(() =>
        {
        });
    }

    /// <summary>
    /// 点击时
    /// </summary>
    void ClickTool()
    {
        // The eat sound plays once per painter on a single tap.
        for (int i = 0; i < painterCanvas.Length; i++)
        {
            AudioManager.Instance.PlaySoundEffect("Vo/eat");
            painterCanvas[i].ClickDraw(Input.mousePosition);
            // Stamps a 10 by 10 grid on the checker, spaced 3 pixels, covering 0 to 27 pixels
            // right and up from the tap.
            for (int k = 0; k < 10; k++)
            {
                for (int n = 0; n < 10; n++)
                {
                    painterCanvas[i].GetComponent<PaintCompleteChecker>().ClickDraw(Input.mousePosition + new Vector3(k * 0.3f * 10f, n * 0.3f * 10f, 0));
                }
            }
            // Deactivating this object stops Update, so no taps or decay run until it is enabled
            // again; the loop still goes on over any remaining painters in this call.
            if (painterCanvas[i].GetComponent<PaintCompleteChecker>().Progress >= completeRate)
            {
                lizi.SetActive(false);
                for (int m = 0; m < parent.childCount; m++)
                {
                    parent.GetChild(m).gameObject.SetActive(false);
                }
                Level1.LevelPageManager.Instance.gameViewController.Eating(painterCanvas[i]);
                this.gameObject.SetActive(false);
                comboLevel = 0;
                time = 0;
                closeRainBow(rainBow);
                closeRainBow(rainBow1);
                closeRainBow(rainBow2);
                closeRainBow(rainBow3);
                closeRainBow(rainBow4);
            }
        }

    }

    /// <summary>
    /// 钻石
    /// </summary>
    private void InsGem()
    {
        Vector3 pos = new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 2f), 0);
        diamondNum++;
        if (diamondNum % 3 == 0 && diamondNum % 10 != 0)
        {
            AudioManager.Instance.PlaySoundEffect("Vo/shining");
        }
        GameObject go = GameObject.Instantiate(gem);
        go.transform.parent = parent;
        // Starts at the world origin with zero scale and grows to full size over 0.5 s while it
        // jumps to a random point within 2 units.
        go.transform.localScale = Vector3.zero;
        go.transform.position = Vector3.zero;
        go.transform.DOScale(1, .5f);
        go.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
        go.GetComponent<SpriteRenderer>().sortingOrder = 5;
        // Integer Random.Range excludes the upper bound, giving 0 to 10; only 10 plays the coin
        // sound, about 1 spawn in 11.
        go.GetComponent<DisplaySpriteFrames>().displayIndex = UnityEngine.Random.Range(0, 11);
        if (go.GetComponent<DisplaySpriteFrames>().displayIndex == 10)
        {
            AudioManager.Instance.PlaySoundEffect("Vo/coin");
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("Vo/diamond");
        }
        go.transform.DOJump(pos, 1f, 2, 1, false);
        // An untapped gem is removed after 5 seconds.
        Destroy(go, 5f);
        BoxCollider2D box2d = go.AddComponent<BoxCollider2D>();
        box2d.isTrigger = true;
        SpriteTouch spriteTouch = go.AddComponent<SpriteTouch>();
        spriteTouch.layerMask = 1 << LayerMask.NameToLayer("Default");
        spriteTouch.onClick.AddListener(delegate ()
        {
            boom.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            boom.Play();
            AudioManager.Instance.PlaySoundEffect("Vo/shiningsss");
            // Disabling SpriteTouch stops a second tap from replaying the effect while the gem
            // shrinks and moves to botton, where it is destroyed.
            go.GetComponent<SpriteTouch>().enabled = false;
            go.transform.DOScale(.2f, .5f);
            go.transform.DOLocalMove(botton.position + new Vector3(0, 0, 0), .5f).OnComplete(() =>
            {
                Destroy(go);
            });
        });
    }

    /// <summary>
    /// Waits delay seconds of scaled time, then runs the callback if one is given.
    /// </summary>
    IEnumerator DelayCallBack(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        if (callBack != null)
        {
            callBack();
        }
    }

}
