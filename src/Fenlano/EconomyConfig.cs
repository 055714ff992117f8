namespace Fenlano {
	public static class EconomyConfig {
		//We don't provide a max amount of consecutive wins. The max every will be the number of levels in the last arena.
		public static readonly int[] levelsPerArena = {
			8, // arena1 (8)
			8, // arena2 (16)
			8, // arena3 (24)
			6  // arena4 (30)
		};

		public const int starsCount = 3;
		public const int sphereSlotCount = 5;
		// v2
		// Level required for unlocking each sphere and corresponding min arena (index 1 based)
		public static readonly int[]fenlanoSpheresUnlockLevels = {
			1,		// Always unlocked
			6,
			14,
			22,
			30
		};

		public static readonly FenlanoSphereData[] fenlanoSpheresProgression = {
			new FenlanoSphereData(),
			new FenlanoSphereData(),
			new FenlanoSphereData(),
			new FenlanoSphereData(),
			new FenlanoSphereData(),
		};

		public static readonly int[] fenlanoSpheresMinArenaAccess;

		/// <summary>
		/// Builds the minimum arena for each sphere by adding arena sizes until they reach the
		/// unlock level. Levels 1, 6, 14, 22, 30 give arenas 1, 1, 2, 3, 4. The clamp keeps the
		/// result at least 1.
		/// </summary>
		static EconomyConfig() {
			// Speed and Handling values for the 5 different spheres.
			fenlanoSpheresProgression [0].Init (0,	FenlanoSphereModels.Evo,		0.000f,	0.000f);
			fenlanoSpheresProgression [1].Init (1,	FenlanoSphereModels.Hornet,	0.333f,	0.250f);
			fenlanoSpheresProgression [2].Init (2,	FenlanoSphereModels.Fireball,	0.667f,	0.500f);
			fenlanoSpheresProgression [3].Init (3, FenlanoSphereModels.Nova9,		0.833f,	0.750f);
			fenlanoSpheresProgression [4].Init (4, FenlanoSphereModels.Hexadrone,	1.000f,	1.000f);

			fenlanoSpheresMinArenaAccess = new int[5];
			int idxArena = 0;
			int levelsAlreadyCounted = 0;
			for (int i=0; i<5; i++) {
				while (fenlanoSpheresUnlockLevels [i] > levelsAlreadyCounted && idxArena < levelsPerArena.Length) {
					levelsAlreadyCounted += levelsPerArena [idxArena];
					idxArena++;
				}	
				fenlanoSpheresMinArenaAccess [i] = UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Clamp (idxArena, 1, 1000));
			}
		}
	}
}
