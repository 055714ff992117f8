using System.Collections.Generic;
using Fenlano;

namespace Fenlano
{
    /// <summary>
    /// Container holding shared data between states.
    /// </summary>
    public class SharedDataForMenuStates
    {
        // Current number of coins.
        public int coins;

        // Current number of diamonds.
        public int diamonds;

        // Current XP level.
        public int xpLevel;

        // The collection of availability state of the slots.
        public bool[] availableSlots { get; set; }

        // The collection of XP levels requirements for activating the available slots.
        public int[] xpLevelRequirementsForSlots { get; set; }

        // The user owned spheres.
        public List<FenlanoSphereData> userSpheres { get; set; }

        // The list containing the definition of all the fenlano spheres.
        public FenlanoSphereDetails[] fenlanoSpheresDetails { get; set; }

        // Index of the selected ship when user accesses the fenlano spheres menu. Used by the Unlock screen.
        public int sphereIndex { get; set; }

        // Index of the selected dependent slot upgrade. Used by the Unlock screen.
        public int slotUpgradeIndex { get; set; }

        //Reference to the MenuUI.
        public MenuUI menuUI {get; private set;}

        /// <summary>
        /// menuUI has a private setter, so this is the only way to assign it.
        /// </summary>
        public void SetMenuUI (MenuUI menuUI)
        {
            this.menuUI = menuUI;
        }
    }
}
