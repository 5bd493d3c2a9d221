/*
 * Level 1 UI controller whose Awake only runs the base Awake.
 */
using UnityEngine.Events;
using UnityEngine.UI;

namespace Level1
{
    public class GameUIController : BaseGameUIController
    {

        protected override void Awake()
        {
            base.Awake();

        }
    }
}
