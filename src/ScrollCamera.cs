using UnityEngine;
using UnityEngine.EventSystems;
using CaltaLia;

public class ScrollCamera:MonoBehaviour {
        static public event System.Action OnDragStarted;
        static public event System.Action OnDragFinished;

        public Camera camera;
        public float minX;
        public float targetX;

        //SCROLLBAR:

        float prevInputEventUpdateTime;
        float velocityX;

        //==================== Inertia switch threshold ========================
        float inertiaStopTreshold=0.1f;// ======== FIM DA INERCIA

        float inertialSwitchThreshold = 10f; // ======== Seta quando a inercia deve ser aplicada

        //==================== Inertia/elasticity spring =========================
        float springLengthX = 30f;  // =========================================== A magnitude da mola do limite de dragging, realiza a mola uma distancia maior que essa

        public float maxX= 120f;
        public bool haveInput;
        public MoveType moveType;

        bool interactable=true;

        float inertiaAcceleration = 0.9f;   // ================ inertia/elasticity decceleration spring
        float scrollFactor=1f;    //quanto de inertia e springeffect deve ser aplicado, dependendo das dimensoes do viewport
        float dragStartTreshold = 1f;

        float lerpFactor = 6f;   //o quanto o lerp(quando não tem drag só seleciona a coluna) vai tomar de bikes na cara por frame, influencia o quanto o botão vai chegar no centro do target 
        float lerpStopTreshold = 0.001f;

        public Plane targetPlane;

        Vector3 dragBeginPosition;
        bool dragStartFired;
        Vector3 prevInputPoint;

        void Awake() {
            camera=GetComponent<Camera>();
            targetPlane=new Plane(-Vector3.forward,Vector3.zero);
        }

        void LateUpdate () {
            if(haveInput){
                moveType=MoveType.velocity;
                if(!dragStartFired){
                    // Compares squared distance, so the threshold of 1 is also 1 world unit; after
                    // that move, OnDragStarted fires once per drag.
                    if((transform.position - dragBeginPosition).sqrMagnitude > dragStartTreshold) {
                        dragStartFired = true;
                        if (OnDragStarted != null)
                            OnDragStarted();
                    }
                }
            }else{
                // Once the release slows below 10 units/s, a view left outside the limits glides
                // back to them.
                if(moveType==MoveType.velocity && Mathf.Abs(velocityX) < inertialSwitchThreshold) {
                    AssureLimits(false);
                }
            }

            switch (moveType) {
                case MoveType.velocity:                 
                    // Past a limit the factor falls below 1 and reaches 0 at 30 units out, like a
                    // spring; beyond that it goes negative and turns the velocity around.
                    velocityX *= GetSpringDampeningX();  //enquanto estiver arrastando
                    transform.SetPositionX_(transform.position.x + velocityX * Time.deltaTime*scrollFactor);  //POSITION CHANGE
                    // A fixed 0.9 per frame, so inertia decays faster at higher frame rates.
                    velocityX *= inertiaAcceleration; //diminui a velocidade a medida que o tempo passa
                    if(!haveInput && Mathf.Abs(velocityX) < inertiaStopTreshold) {   //se o arrasto acabou e a velocidade for extremamente pequena, da um stop na coluna
                        moveType = MoveType.none;
                    }
                    break;
                case MoveType.target:   //transicionar suave pra posição desejada
                    // Lerp by deltaTime*6 eases out roughly in proportion to time and stops when
                    // within 0.001.
                    transform.position = new Vector3(Mathf.Lerp(transform.position.x, targetX,Time.deltaTime * lerpFactor), transform.position.y, transform.position.z); //POSITION CHANGE
                    if(Mathf.Abs(transform.position.x - targetX) < lerpStopTreshold) {   //se tiver muito perto do target já seta um stop no mapa
                        moveType = MoveType.none;
                    }
                    break;
            }
        }
      
        public void SetLimits(float minX,float maxX) {
            this.minX=minX;
            this.maxX=maxX;
            AssureLimits(true);
        }

        void AssureLimits(bool instant) {
            if(transform.position.x < (minX)|| transform.position.x>maxX) { //se tiver desalinhado faz um lerp suave pra dar uma centrada
                GoTo(transform.position.x,instant); // Faz um transition pra dar um refresh dependendo de onde parar
            }
        }
        
        public void GoTo(float targetX,bool instant = false) {
            // A target outside [minX, maxX] is clamped, so GoTo never rests outside the limits.
            this.targetX=Mathf.Clamp(targetX, minX, maxX);
            if(instant) {//true for initial, false otherwise
                transform.SetPositionX_(this.targetX);
            } else {
                moveType=MoveType.target;
            }
        }

        public Vector3 GetPosition() {
            return transform.position;
        }

        float GetSpringDampeningX() {//quando passa pelo limite max ou minimo te da valores menores que 1 entre 1 e 0
            if(transform.position.x > maxX) {        //no limite minimo tem uma certa distancia de range da spring enquanto ta acima do Max
                return 1f-(transform.position.x-maxX)/springLengthX;
            }else if(transform.position.x < minX) { //no limite máximo tem uma certa distancia de range da springenquanto ta abaixo de min
                return 1f-(minX-transform.position.x)/springLengthX;
            }else{
                return 1f;
            }
        }

        #region projecao
        
        Vector3 ProjectScreenPoint(Vector3 pointToProject,Plane projPlane){
            float distance;
            Ray ray=camera.ScreenPointToRay(pointToProject);    //create a ray starting from the current position on the screen
            projPlane.Raycast(ray,out distance);         //raycast the projPlane with the ray
            return ray.GetPoint(distance);    //get the point the ray actually hit on the plane
        }
        #endregion projecao

        #region escaladeenereco
        
        ///<summary>
        ///Gets the width of the frustum on the Target Plane
        ///</summary>
        public float GetViewWidthOnTargetPlane(){//width of the viewport on the target plane
            // Assumes the target plane is at z=0, as Awake builds it, so |z| is the distance to
            // it.
            float distance=Mathf.Abs(transform.position.z);
            // The horizontal field of view here feeds Mathf.Tan directly, so it must come back in
            // radians; the vertical one is converted from degrees.
            return distance*Mathf.Tan(CameraUtils.GetHorizontalFieldOfView(camera,false)/2)*2;
        }

        ///<summary>
        ///Gets the height of the frustum on the Target Plane
        ///</summary>
        public float GetViewHeightOnTargetPlane(){//height of the viewport on the target plane
            float distance=Mathf.Abs(transform.position.z);
            return distance*Mathf.Tan(camera.fieldOfView/2*Mathf.Deg2Rad)*2;
        }
        #endregion escaladeenereco

        public void SetInteractable(bool interactable){
            this.interactable=interactable;
            if (!interactable) {
                // Ends any drag on disable, using the last known point.
                DragEnd(prevInputPoint);
            }
        }
   
        public void DragBegin(Vector3 inputPoint){
            if(interactable){
                prevInputPoint=inputPoint;
                prevInputEventUpdateTime=Time.time;
                velocityX=0f;
                haveInput=true;
                dragStartFired=false;
                dragBeginPosition=transform.position;
            }
        }

        public void DragContinue(Vector3 inputPoint){
            if (haveInput) {
                Vector3 prev = ProjectScreenPoint(prevInputPoint,targetPlane); 
                Vector3 cur = ProjectScreenPoint(inputPoint,targetPlane);

                // Guards against dividing by a near-zero interval when two events come in the same
                // frame.
                if(Time.time - prevInputEventUpdateTime < 0.00001f) {
                    velocityX=0f;
                }else{
                    // Moving the finger right gives a negative velocity, so content follows the
                    // finger.
                    velocityX = (prev.x - cur.x) / (Time.time - prevInputEventUpdateTime);//related to the speed as of which the touch point goes distancia percorrida pelo tempo
                }
                
                prevInputPoint=inputPoint;
                prevInputEventUpdateTime=Time.time;
            }
        }

        public void DragEnd(Vector3 inputPoint){
            if(haveInput){
                prevInputPoint=inputPoint;
                // Velocity stays as it was, so the last drag speed carries on as inertia.
                prevInputEventUpdateTime=Time.time;
                haveInput=false;
                if(dragStartFired && OnDragFinished!=null){
                    OnDragFinished();
                }
            }
        }

        public enum MoveType {
            none,
            velocity,
            target
        }

}
