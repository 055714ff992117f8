/*
 * Serializable record of one owned sphere: slot position, model, top speed and handling. slotIndex
 * stays -1 until Init sets all four fields together.
 */
using Fenlano;

namespace FenlanoV2
{
    [System.Serializable]
    public class v2_FenlanoSphereData
    {
        public int slotIndex = -1;
        public FenlanoSphereModels model;
        public float topSpeed;
        public float handling;

        public v2_FenlanoSphereData() { }
        
        public void Init(int slotID, FenlanoSphereModels model, float topSpeed, float handling)
        {
            this.slotIndex = slotID;
            this.model = model;
            this.topSpeed = topSpeed;
            this.handling = handling;
        }
    }
}
