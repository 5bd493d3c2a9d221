/*
 * Fills a prefab of tool icons from configuration and sizes the container to fit. CreateIcons
 * loads the vertical or horizontal prefab from Resources, parents it, stores the config and calls
 * LoadIcons. LoadIcons walks the existing children by 1-based position. It marks alternate
 * children as video-locked with ids, and sets each child's image from config.cachedSprites.
 * Children without a matching sprite are destroyed. Finally it stretches the container along its
 * axis using the layout group's padding and spacing. cachedSprites must already be filled before
 * LoadIcons runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 动态生成icons
/// 通过配置指定一些列的参数
/// </summary>
public class DyIcons : MonoBehaviour {
    /// <summary>
    /// Chooses both the prefab to load and which axis LoadIcons resizes.
    /// </summary>
    public enum Direction {
        Horizontal,
        Vertical
    }

    [System.Serializable]
    public class DyIconsConfig {
        /// <summary>
        /// Becomes the GameObject name of the created list.
        /// </summary>
        public string iconListName;
        public Direction dir = Direction.Vertical;
        //图片资源
        public Dictionary<string, Sprite> cachedSprites;

        /// <summary>
        /// aa_s1,aa_s2,  得到的resource:aaIconsH/aaIconsV    
        /// 对应的小图资源名为 aa_s1,aa_s2...
        /// 
        /// </summary>
        public string atlasName;
        /// <summary>
        /// Shared by the sprite lookup keys and, when lockUDIDPrefx is empty, by the lock ids.
        /// </summary>
        public string spriteNamePrefix;
        //光显示哪一个Icon
        public string displayIconName = "Icon";

        //偶数上锁还是奇数上锁
        public bool evenLock = true;

        //锁住的时候才用。
        public string lockUDIDPrefx;
    }

    /// <summary>
    /// CreateIcons replaces this instance with the caller's config.
    /// </summary>
    public DyIconsConfig config = new DyIconsConfig();

    // Use this for initialization
    void Start()
    {

    }


    /// <summary>
    /// 静态方式创建一个工具图标
    /// </summary>
    public static DyIcons CreateIcons(DyIconsConfig config, Transform p) {
        string resName = "DyIconsV";
        if(config.dir == Direction.Horizontal) {
            resName = "DyIconsH";
        }
        RectTransform prefab = Resources.Load<RectTransform>(resName);
        // Instantiating the RectTransform clones its whole GameObject, including the DyIcons
        // component read below.
        var rt = Instantiate(prefab);

        if(p) {
            rt.SetParent(p);
        } else {
            //默认加载到Canvas下
            var canvas = GameObject.FindGameObjectWithTag("Canvas");
            rt.SetParent(canvas.transform);
        }

        rt.localScale = Vector3.one;
        // Placed at x -2000 relative to its new parent, with unit scale.
        rt.localPosition = new Vector3(-2000, 0, 0);

        var dyicons = rt.GetComponent<DyIcons>();
        dyicons.name = config.iconListName;
        dyicons.config = config;

        // LoadIcons reads config, so config is assigned before the call.
        dyicons.LoadIcons();
        return dyicons;
    }

    /// <summary>
    /// 创建icons
    /// </summary>
    public void LoadIcons() {
        if(config == null) {
            return;
        }

        //偶数上锁还是奇数上锁
        var evenNum = 0;
        // evenNum is the remainder of the child position that gets locked. With evenLock true,
        // positions 2, 4, 6 lock; with it false, positions 1, 3, 5 lock.
        if(!config.evenLock) {
            evenNum = 1;
        }

        var tobeRemove = new List<Transform>();
        var index = 1;
        // Positions start at 1 so both the parity test and the sprite key use 1-based numbers.
        // Every original child is visited, because removals wait until after the loop.
        for(var i = 1; i <= transform.childCount; i++) {
            var child = transform.GetChild(i - 1);
            var icon = child.Find(config.displayIconName).GetComponent<UnityEngine.UI.Image>();
            var b = child.GetComponent<ToolIconButton>();
            if(i % 2 == evenNum) {
                //偶数或奇数上锁
                if(string.IsNullOrEmpty(config.lockUDIDPrefx)) {
                    // index counts only locked children. With even locking and prefix "aa_s",
                    // children 2, 4, 6 get ids aa_s1, aa_s2, aa_s3.
                    b.id = config.spriteNamePrefix + index;
                } else {
                    b.id = config.lockUDIDPrefx + index;
                }
                b.lockType = ToolIconButton.LockType.Video;
                index++;
            } else {
                b.id = string.Empty;
                b.lockType = ToolIconButton.LockType.None;
            }

            // The key uses the child position i, not index. With atlas "aa" and prefix "aa_s",
            // child 3 looks up "aa/aa_s3".
            var key = config.atlasName + "/" + config.spriteNamePrefix + i;
            //从缓存的sprites取
            if(config.cachedSprites.ContainsKey(key)) {
                icon.sprite = config.cachedSprites[key];
                icon.SetNativeSize();
            } else {
                // Collected instead of destroyed here, so GetChild(i - 1) still points at the
                // intended child on later passes.
                tobeRemove.Add(child);
            }
        }
        //删除因不匹配的gameobject
        foreach(var tf in tobeRemove) {
            // Immediate destruction lets the childCount read below already exclude the removed
            // icons.
            DestroyImmediate(tf.gameObject);
        }

        //修改父控件的大小
        var firstIcon = transform.GetChild(0).GetComponent<RectTransform>();
        var parent = transform.GetComponent<RectTransform>();
        var container = transform.GetComponent<UnityEngine.UI.HorizontalOrVerticalLayoutGroup>();

        var size = parent.sizeDelta;
        // Every child adds spacing plus icon size, including the last. With padding 10 and 10,
        // spacing 5, width 100 and 4 icons, width = 10 + 4 × 105 + 10 = 440.
        if(config.dir == Direction.Horizontal) {
            //横着修改w
            size.x = container.padding.left + (parent.childCount * (container.spacing + firstIcon.sizeDelta.x)) + container.padding.right;
        } else {
            size.y = container.padding.top + (parent.childCount * (container.spacing + firstIcon.sizeDelta.y)) + container.padding.bottom;
        }
        parent.sizeDelta = size;
    }
}
