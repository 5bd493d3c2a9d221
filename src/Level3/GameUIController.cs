/*
 * Level-three UI controller; Awake only defers to the base class.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Level3
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
