/*
 * Level-two UI controller that adds nothing beyond the base Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Level2
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
