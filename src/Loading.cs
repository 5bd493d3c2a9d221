/*
 * Shows a persistent loading overlay that carries the game from the current scene through a
 * "LoadingPage" scene into a target scene, then fades itself away. Create builds one instance from
 * the Resources prefab, and the static current field stops a second call from making another.
 * Start plays the intro, raises OnLoadStart and hands off to LoadNextScene, which raises OnLoading
 * and OnLoadEnd at its stages. Remove runs the fade-out, raises OnRemoved and destroys the
 * overlay. InputUtil.isOnUI stays true from Awake until that fade-out ends.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour {
    public static Loading current;
    /// <summary>
    /// Name of the scene that was active when LoadNextScene began, kept static so it outlives this
    /// overlay.
    /// </summary>
    public static string prevSceneName = string.Empty;

    public Canvas canvas;
    public Image block;
    public GameObject content;

    /// <summary>
    /// delay is the seconds Start waits before showing the transition; nextDelay adds seconds on
    /// the LoadingPage scene after its fixed 3-second wait.
    /// </summary>
    public float delay, nextDelay;
    public string nextScene;

    public event Action<Loading> OnLoadStart;
    public event Action<Loading> OnLoading;
    public event Action<Loading> OnLoadEnd;
    public event Action<Loading> OnRemoved;
    /// <summary>
    /// When set, Start skips the two-frame and 1.5-second wait after turning on the transition
    /// animation.
    /// </summary>
    [HideInInspector]
    public bool isLaunchLoading;

    AsyncOperation m_ao;
    Image m_canvasBlock;

    public GameObject transitionAnim;
    public GameObject studioAnim;
    public Image bgImage;
    public float tweenTime = 0.1f;

    void Awake() {
        // The overlay has to survive both scene loads in LoadNextScene.
        DontDestroyOnLoad(gameObject);
        Vector3 p = transform.position;
        p.z = Camera.main.transform.position.z +
            Camera.main.nearClipPlane - 100f;
        transform.position = p;

        current = this;
        InputUtil.isOnUI = true;

        if (transitionAnim)
        {
            transitionAnim.SetActive(false);
        }
        if (studioAnim)
        {
            studioAnim.SetActive(false);
        }
    }

    IEnumerator Start() {
        canvas.worldCamera = Camera.main;
        // Puts the overlay one unit past the near clip plane: with the camera at z -10 and
        // nearClipPlane 0.3 it lands at -10 + 0.3 + 1 = -8.7.
        transform.position = new Vector3(0, 0,
            Camera.main.nearClipPlane + 1 + Camera.main.transform.position.z);

        block.color = new Color(0, 0, 0, 0);
        // Catches touches on the current scene's UI during the wait.
        AddCanvasBlock();
        yield return new WaitForSeconds(delay);
        
        if (!isLaunchLoading && transitionAnim)
        {
            studioAnim.SetActive(false);
            if (transitionAnim)
            {
                transitionAnim.SetActive(true);
            }
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            studioAnim.SetActive(false);
            if (transitionAnim)
            {
                transitionAnim.SetActive(true);
            }
        }

        if (OnLoadStart != null)
            OnLoadStart(this);

        // With no target scene the overlay stays up until Remove is called.
        if (!string.IsNullOrEmpty(nextScene))
            StartCoroutine(LoadNextScene());
    }

    void CheckAdShow()
    {
        if (string.IsNullOrEmpty(nextScene))
        {
            Remove();
        }
        else
        {
            StartCoroutine(LoadNextScene());
        }   

    }

    IEnumerator LoadNextScene() {
        prevSceneName = SceneManager.GetActiveScene().name;

        Messenger.Cleanup();
        
        // Polling isDone holds the coroutine one frame at a time until the scene switch has
        // finished.
        m_ao = SceneManager.LoadSceneAsync("LoadingPage");
        while (m_ao.isDone == false) {
            yield return 0;
        }
        // Rebinds the canvas to whichever camera is main after the switch.
        canvas.worldCamera = Camera.main;
        yield return new WaitForEndOfFrame();

        // Frees assets the previous scene left unreferenced while the LoadingPage is shown.
        Resources.UnloadUnusedAssets();
        
        // LoadingPage stays up at least 3 seconds, plus nextDelay when it is positive.
        yield return new WaitForSeconds(3);
        if(nextDelay>0){
            yield return new WaitForSeconds(nextDelay);
        }

        if (OnLoading != null)
            OnLoading(this);

        m_ao = SceneManager.LoadSceneAsync(nextScene);
        while (m_ao.isDone == false) {
            yield return 0;
        }
        canvas.worldCamera = Camera.main;
        transform.position = new Vector3(0, 0,
            Camera.main.nearClipPlane + 1 + Camera.main.transform.position.z);

        // A new blocker under the target scene's Canvas keeps input off it until Remove runs.
        AddCanvasBlock();
        yield return new WaitForEndOfFrame();

        m_ao = null;

        if (OnLoadEnd != null)
            OnLoadEnd(this);
    }

    public void Remove() {
        StartCoroutine(RemoveAnim());
    }

    IEnumerator RemoveAnim() {
        // The opaque block hides content while it is destroyed; fading back then reveals the scene
        // underneath.
        yield return block.DOFade(1, tweenTime).WaitForCompletion();
        Destroy(content);
        yield return block.DOFade(0, tweenTime).WaitForCompletion();

        current = null;

        if (OnRemoved != null)
            OnRemoved(this);

        // Destroy takes effect at the end of the frame, so the lines below still run.
        Destroy(gameObject);

        InputUtil.isOnUI = false;
        if (m_canvasBlock)
            Destroy(m_canvasBlock.gameObject);
    }

    void AddCanvasBlock() {
        // Makes a transparent 2048x2048 Image, which still catches raycasts; the scene must hold
        // an object tagged "Canvas", or the .transform access throws.
        var go = new GameObject("___block");
        m_canvasBlock = go.AddComponent<Image>();
        m_canvasBlock.color = new Color(0, 0, 0, 0);
        m_canvasBlock.rectTransform.sizeDelta = new Vector2(2048, 2048);
        go.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
    }

    public static Loading Create(string nextScene, float delay = 0) {
        // An existing overlay is returned unchanged, so its nextScene and delay are not replaced.
        if (current == null) {
            Loading l = Instantiate(
                         Resources.Load<Loading>("Loading"));
            l.nextScene = nextScene;
            l.delay = delay;

            return l;
        }
        else {
            return current;
        }
    }
}
