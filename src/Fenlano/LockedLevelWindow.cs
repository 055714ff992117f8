/*
 * Window whose single OK button only hides it; it takes no details.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Fenlano
{
    public class LockedLevelWindow : UIWindowScreen
    {
        public UIButton buttonOk;

        protected override void Init()
        {
            base.Init();

            buttonOk.AddListener(OnOkButton);
        }

        void OnOkButton()
        {
            Hide();
        }
    }
}
