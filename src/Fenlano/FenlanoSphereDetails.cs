using System;

namespace Fenlano
{
    /// <summary>
    /// Display name and view class of each sphere model; none has no entry.
    /// </summary>
    public class FenlanoSphereDetails
    {
        public FenlanoSphereModels model;
        public string name;
        /// <summary>
        /// The VisualSphereView subclass that SphereManager adds for this model.
        /// </summary>
        public Type viewType;

        private static readonly FenlanoSphereDetails[] details =
        {
            new FenlanoSphereDetails(FenlanoSphereModels.Hexadrone, FenlanoSphereNames.HEXADRONE, typeof(VisualHexadroneView)),
            new FenlanoSphereDetails(FenlanoSphereModels.Hornet, FenlanoSphereNames.HORNET, typeof(VisualHornetView)),
            new FenlanoSphereDetails(FenlanoSphereModels.Fireball, FenlanoSphereNames.FIREBALL, typeof(VisualFireballView)),
            new FenlanoSphereDetails(FenlanoSphereModels.SpeedRay, FenlanoSphereNames.SPEEDRAY, typeof(VisualSpeedRayView)),
            new FenlanoSphereDetails(FenlanoSphereModels.Evo, FenlanoSphereNames.EVO, typeof(VisualEvoView)),
            new FenlanoSphereDetails(FenlanoSphereModels.Nova9, FenlanoSphereNames.NOVA9, typeof(VisualNova9View)),
        };

        public FenlanoSphereDetails(FenlanoSphereModels model, string name, Type viewType)
        {
            this.model = model;
            this.name = name;
            this.viewType = viewType;
        }

        /// <summary>
        /// Returns null for a model without details (none).
        /// </summary>
        public static FenlanoSphereDetails GetDetails(FenlanoSphereModels model)
        {
            for (int i = 0; i < details.Length; i++)
            {
                if (details[i].model == model)
                {
                    return details[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string for a model without details.
        /// </summary>
        public static string GetName(FenlanoSphereModels model)
        {
            FenlanoSphereDetails sphereDetails = GetDetails(model);
            return sphereDetails != null ? sphereDetails.name : string.Empty;
        }
    }
}
