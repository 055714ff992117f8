/*
 * Window telling the player how many stars unlock an arena; its OK button only hides it.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Fenlano
{
    public class LockedArenaWindow : UIWindowScreen
    {
        public TextMeshProUGUI descriptionText;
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

        public void SetDetails(int arenaNumber, int starsNeeded)
        {
            // TextMeshPro rich text: {0} is the star count shown after a star sprite in another
            // font at 180% size, and {1} is the arena number.
            descriptionText.text = string.Format("You need\n<font=\"BITSUMIS SDF\"><size=180%><sprite=\"icons\" name=\"star_bitsumis\">{0}</size></font>\nto unlock Arena {1}.", starsNeeded, arenaNumber);
        }
    }
}
