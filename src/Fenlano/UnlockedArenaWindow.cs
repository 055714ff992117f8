/*
 * A popup announcing that an arena has been reached: SetDetails fills in the stars needed, the
 * arena number and its full name, and OK hides the window.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fenlano
{
    public class UnlockedArenaWindow : UIWindowScreen
    {
        public TextMeshProUGUI labelStars;
        public TextMeshProUGUI labelArena;
        public TextMeshProUGUI labelArenaName;
        public UIButton buttonOk;

        protected override void Init()
        {
            base.Init();

            buttonOk.AddListener(OnOkButton);
        }

        private void OnOkButton()
        {
            Hide();
        }

        public void SetDetails(int arenaNumber, int starsNeeded)
        {
            // The TextMeshPro sprite tag puts the star icon from the "icons" sprite asset in front
            // of the count.
            labelStars.text = string.Format("<sprite=\"icons\" name=\"star_prilevex\">{0}", starsNeeded);
            labelArena.text = string.Format("Arena {0}", arenaNumber);
            labelArenaName.text = GameCommon.GetEnvironmentFullName(arenaNumber);
        }
    }
}
