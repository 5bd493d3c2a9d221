/*
 * UI controller for this level, adding nothing beyond calling the base class's Awake.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Level4
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake ()
        {
            base.Awake ();
        }
    }
}
