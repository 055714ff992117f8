namespace Fenlano{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using CaltaLia;
    using DG.Tweening;

    public class MapCamera : MonoBehaviour{

        private const float minimumDistance=90f;
        private const float maximumDistance=200f;

        public UI ui;

        [Space(10)]
        public Camera camera;
        public RectTransform target;
        public float initialDistance;
        public Vector2 initialPosition;
        public float currentDistance;
        public Vector2 currentPosition;

        [Space(10)]
        //limits na distancia:
        float finalDistance, minDistance, maxDistance; //Distance = tamanho do plano fronto-paralelo à camera 
        
        //limits na posição:
        Vector2 finalPosition;
        Rect limits;

        //interação:
        public bool interactable=true;
        Plane projectionPlane;
        Vector3 inputPoint;             // ultimo inputpoint
        float inputDistance;             // ultimo inputdistance
        Vector3 previousInputPoint;     // penultimo  inputpoint
        float previousInputDistance;     // penultimo  inputdistance

        //bloqueio das interações:
        bool allowButtonsInteraction=true;
        Vector2 positionAtDragStart;

        //tweens
        Tweener tweenPosition,tweenDistance;

        void Awake(){
            ui.SetInteractable(true);
            projectionPlane=CreateProjectionPlane();
            SetToInitalLocation();
        }

        void OnEnable(){            
            GeneralInput.touchInput.OnDoubleTouchBegin+=GeneralInput_touchInput_OnDoubleTouchBegin;
            GeneralInput.touchInput.OnDoubleTouchEnd+=GeneralInput_touchInput_OnDoubleTouchEnd;
            GeneralInput.touchInput.OnDoubleTouchDrag+=GeneralInput_touchInput_OnDoubleTouchDrag;
            GeneralInput.touchInput.OnTouchBegin+=GeneralInput_touchInput_OnTouchBegin;            
            GeneralInput.touchInput.OnTouchDrag+=GeneralInput_touchInput_OnTouchDrag;            
            GeneralInput.touchInput.OnTouchEnd+=GeneralInput_touchInput_OnTouchEnd;
        }

        void OnDisable(){
            GeneralInput.touchInput.OnDoubleTouchBegin-=GeneralInput_touchInput_OnDoubleTouchBegin;
            GeneralInput.touchInput.OnDoubleTouchEnd-=GeneralInput_touchInput_OnDoubleTouchEnd;
            GeneralInput.touchInput.OnDoubleTouchDrag-=GeneralInput_touchInput_OnDoubleTouchDrag;
            GeneralInput.touchInput.OnTouchBegin-=GeneralInput_touchInput_OnTouchBegin;            
            GeneralInput.touchInput.OnTouchDrag-=GeneralInput_touchInput_OnTouchDrag;            
            GeneralInput.touchInput.OnTouchEnd-=GeneralInput_touchInput_OnTouchEnd;
        }

        void Update(){
            // Each frame closes 70% of the remaining gap, so a jump from 100 to 200 reads 170,
            // 191, 197.3; frame rate changes how fast it settles.
            currentDistance=Mathf.Lerp(currentDistance,finalDistance,0.7f);
            currentPosition=Vector2.Lerp(currentPosition,finalPosition,0.7f);
            ApplyCurrentValues();
        }
    
        void EmulateTouchesWithMouse(){ //simula alterações nas toques com o mouse 
            if(ui.interactable && interactable){
                // Mouse is ignored while any touch is present, so it does not fight the touch
                // handlers.
                if(Input.touchCount==0){ //a câmera só é interagida se não houver toques simultâneos   
                    if((Input.GetMouseButtonDown(0))||(Input.GetMouseButtonDown(1))) {// se aciona uma ação em relação ao mouse      
                        if(IsTweening()){
                            StopTweens();
                        }                  
                        // Both current and previous points are set, so the first drag frame gives
                        // a zero delta and no jump.
                        previousInputPoint=inputPoint=Input.mousePosition;
                        previousInputDistance=inputDistance=0;
                        positionAtDragStart=finalPosition;
                    }

                    if((Input.GetMouseButton(0))||(Input.GetMouseButton(1))) {// se aciona uma ação em relação ao mouse
                        inputPoint=Input.mousePosition;
                        // Scroll adds to the last distance, so with a button held 1 notch counts
                        // as a 10 pixel pinch.
                        inputDistance=previousInputDistance+Input.mouseScrollDelta.y * 10; //emulates mouse scrolling
                        ProcessInput();
                    }

                    if((Input.GetMouseButtonUp(0))||(Input.GetMouseButtonUp(1))) {// se a ação aciona, ela não foi executada, desbloqueia as interações                    
                        if(allowButtonsInteraction==false){
                            allowButtonsInteraction=true;
                            ui.EnableEventSystem(allowButtonsInteraction);
                        }
                    }
                }
            }
        }

        void ApplyValues(Vector2 position,float distance){
            // Position and distance are local to target and turned into a world vector by
            // direction only, so the target's own position is never added; the camera sits behind
            // the target plane at -distance on its local z.
            Vector3 finalPosition=target.TransformDirection(position.x,position.y,-distance);    // primeiro lança a posição pra porra do mundo
            transform.position=finalPosition;       // depois aplica
        }

        void ApplyCurrentValues(){
            ApplyValues(currentPosition,currentDistance);
        }

        bool IsTweening(){
            return tweenDistance!=null || tweenPosition!=null;
        }

        void StopTweens(){
            if(tweenDistance!=null){
                tweenDistance.Kill();
                tweenDistance=null;
            }
            if(tweenPosition!=null){
                tweenPosition.Kill();
                tweenPosition=null;
            }
        }

        public void GoTo(Rect rect){        //vai pra rect
            float time=0.4f;

            if(IsTweening()){   //se já está tweenando
                StopTweens();     //para os tweens
            }

            float destDistance;
            Vector2 destPosition;
            CalculateDestination(rect,out destPosition,out destDistance);

            ApplyLimits(destPosition,destDistance,out destPosition,out destDistance);
            
            // Tweens drive the final values, and Update eases current toward them; OnKill clears
            // the handle so IsTweening is false after a finish or a kill.
            tweenDistance=DOTween.To(()=>finalDistance,x=>finalDistance=x,destDistance,time).SetEase(Ease.InOutSine).OnKill(()=>{tweenDistance=null;});
            tweenPosition=DOTween.To(()=>finalPosition,x=>finalPosition=x,destPosition,time).SetEase(Ease.InOutQuad).OnKill(()=>{tweenPosition=null;});
        }

        public void CalculateDestination(Rect rect,out Vector2 position,out float distance){       //calcula os dados pra mandar pra distância o rect
            position=rect.center;
            distance=GetDistanceBasedOnFOVAndDimension(camera.fieldOfView,rect.height);
        }

        public void SetDestination(Rect rect){
            CalculateDestination(rect,out finalPosition,out finalDistance);  //da um cálculo no destino, poem final
            ApplyLimits(finalPosition,finalDistance,out finalPosition,out finalDistance); // aplica limites no destino             
        }

        public void SetToDestination(){
            currentPosition=finalPosition; // aplica o final na atual
            currentDistance=finalDistance;
        }

        public void SetToInitalLocation(){        // com o estado inicial
            finalDistance=currentDistance=initialDistance;
            finalPosition=currentPosition=initialPosition;
            ApplyLimits(finalPosition,finalDistance,out finalPosition,out finalDistance);
        }

        public Rect GetLimitsRect(RectTransform limitsRectTransform){        // transforma um rect de um trasnformasso num rect do mundo
            Vector3[] limitCornersArray=new Vector3[4];       // cria um array de corners
            limitsRectTransform.GetWorldCorners(limitCornersArray);     // pega os corners em world coordinates
            for(int i=0;i<4;i++){
                limitCornersArray[i]=target.InverseTransformDirection(limitCornersArray[i]);
            }

            // Corners come back ordered bottom-left, top-left, top-right, bottom-right, so 0 and 2
            // give the x span and 0 and 1 the y span.
            return new Rect(){xMin=limitCornersArray[0].x,xMax=limitCornersArray[2].x,yMin=limitCornersArray[0].y,yMax=limitCornersArray[1].y};
            
        }

        public void SetLimits(Rect limitsRect){
            limits=limitsRect;

            float maxDistanceSetByHeight=GetDistanceBasedOnFOVAndDimension(camera.fieldOfView,limitsRect.height); //calcula o valor da menor distancia que a camera pode chegar em relacao aa altura do limitsRect
            float maxDistanceSetByWidth=GetDistanceBasedOnFOVAndDimension(CameraUtils.GetHorizontalFieldOfView(camera,true),limitsRect.width);

            // The upper bound is the smallest of the height fit, the width fit and maximumDistance;
            // the lower bound is minimumDistance, kept no higher than the upper bound.
            maxDistance=Mathf.Min(new float[]{maxDistanceSetByHeight,maxDistanceSetByWidth,maximumDistance});
            minDistance=Mathf.Min(minimumDistance,maxDistance);
        }

        /// <summary>
        /// Clamps distance first, because the half-extents of the view at that distance decide how
        /// far the centre may go from each edge.
        /// </summary>
        void ApplyLimits(Vector2 position,float distance,out Vector2 clampedPosition,out float clampedDistance){
            //CALCULA A DISTANCIA FINAL APÓS LIMITAÇÃO:

            clampedDistance=Mathf.Clamp(distance,minDistance,maxDistance);

            //CALCULA OS LIMITES PARA A DISTANCIA DEFINIDA:

            //a distancia entre camera e limite vertical (altura) no mundo depende tanto do valor de Distance quanto do valor de FOV 
            //Distance: distancia entre a câmera e o plano perpendicular a seu forward que passa pelo target (geralmente, no ponto de pivot do target recttransform)
            //FOV: angulo de visão. Dependendo da proporção da distancia do plano e do ângulo de visão te dá um certo tamanho

            float minCameraDistanceFromUpOrDown=CalculateMinCameraDistanceFromSide(camera.fieldOfView,clampedDistance);
            float minCameraDistanceFromLeftOrRight=CalculateMinCameraDistanceFromSide(CameraUtils.GetHorizontalFieldOfView(camera,true),clampedDistance);

            // If the view is wider than limits, leftLimit passes rightLimit and Mathf.Clamp yields
            // leftLimit, so x stays put at the left bound.
            float leftLimit=limits.xMin+minCameraDistanceFromLeftOrRight;
            float rightLimit=limits.xMax-minCameraDistanceFromLeftOrRight;
            float downLimit=limits.yMin+minCameraDistanceFromUpOrDown;
            float upLimit=limits.yMax-minCameraDistanceFromUpOrDown;

            clampedPosition.x=Mathf.Clamp(position.x,leftLimit,rightLimit);
            clampedPosition.y=Mathf.Clamp(position.y,downLimit,upLimit);      
        }


        //SOBRE PROJEÇÃO-:-:-:

        Plane CreateProjectionPlane(){
            // The plane faces the camera through target at Awake time; moving target later does
            // not move it.
            return new Plane(-target.forward,target.position);
        }

        Vector3 ProjectScreenPoint(Vector3 pointToProject,Plane projPlane){
            float distance;
            Ray ray=camera.ScreenPointToRay(pointToProject); //cria um raio partindo da posição do ponto na tela
            // If the ray misses the plane, the distance is left at zero and the ray origin is
            // returned.
            projPlane.Raycast(ray,out distance); //raycast no plano de projeção
            return ray.GetPoint(distance); //pega o ponto que o ray achou no plano
        }


        //SOBRE INTERAÇÃO

        void ProcessInput(){

            float scroolFactor=0.1f;
            if(ui.interactable){

                //OBS2: calculo de posições para o touch com finger-follow:
                //1) calcula as posições projetadas no plano perpendicular à camera e passando pelo target do touchPosition do último frame e do atual
                //2) calcula a posição projetada total, que é a diferença dos valores encontrados no passo anterior
                //3) a distancia da camera das atuais Position e Distance recebem a diferença cálculada no passo anterior como offset.

                Vector2 prevInputWorldPoint=ProjectScreenPoint(previousInputPoint,projectionPlane);    // 1)
                Vector2 inputWorldPoint=ProjectScreenPoint(inputPoint,projectionPlane); // 1)

                // Subtracting the finger's world motion keeps the grabbed map point under the
                // finger, like dragging paper.
                finalPosition-=inputWorldPoint-prevInputWorldPoint; // 3)
                // Pinching apart grows inputDistance, which moves the camera closer; 0.1 maps 10
                // pixels of spread to 1 unit of distance.
                finalDistance-=(inputDistance-previousInputDistance)*scroolFactor; // 3)

                //Bloqueia os botões caso tenha se movido a atual                
                if(allowButtonsInteraction){
                    // Once the view has moved more than sqrt(0.4), about 0.63 units, since touch
                    // began, buttons are cut off so the release is not taken as a tap.
                    if((finalPosition-positionAtDragStart).sqrMagnitude>0.4f){
                        allowButtonsInteraction=false;
                        ui.EnableEventSystem(allowButtonsInteraction);
                    }
                }
                
            }

            // Runs even when ui is not interactable, so stored input points still advance and no
            // delta builds up.
            ApplyLimits(finalPosition,finalDistance,out finalPosition,out finalDistance);
            //armazena as posições atuais para comparar com as que virão a seguir
            previousInputPoint=inputPoint;
            previousInputDistance=inputDistance;
        }

        float CalculateMinCameraDistanceFromSide(float cameraFOV,float distance){
            // Half the visible extent at the given distance: with a 60° field of view and distance
            // 100, 100*tan(30°) is about 57.7.
            return distance*Mathf.Tan(cameraFOV/2*Mathf.Deg2Rad);   //primeiro, a tangente do fov/2 vai te dar a proporção que a metade do lado do plano cresceu em relação ao Distance da Camera
        }

        float GetDistanceBasedOnFOVAndDimension(float fovInDegrees,float dimension){
            float fov=Mathf.Deg2Rad*fovInDegrees;
            // Distance at which the given extent just fills the field of view: a height of 100 at
            // 60° needs 50/tan(30°), about 86.6.
            return dimension/2/Mathf.Tan(fov/2);
        }

        //SOBRE GENERAL INPUT EVENTS:

        void GeneralInput_touchInput_OnTouchBegin(TouchInfo touch){
            if(ui.interactable && interactable){
                if(IsTweening()){
                    StopTweens();
                }
                previousInputPoint=inputPoint=touch.position;
                previousInputDistance=inputDistance=0f;
                positionAtDragStart=finalPosition;
            }
        }

        void GeneralInput_touchInput_OnTouchDrag(TouchInfo touch){
            if(ui.interactable && interactable){
                inputPoint=touch.position;
                ProcessInput();
            }
        }

        void GeneralInput_touchInput_OnTouchEnd(TouchInfo touch){
            if(ui.interactable && interactable){
                if(allowButtonsInteraction==false){
                    allowButtonsInteraction=true;
                    ui.EnableEventSystem(allowButtonsInteraction);
                }
            }
        }

        void GeneralInput_touchInput_OnDoubleTouchBegin(TouchInfo touch0,TouchInfo touch1){
            if(ui.interactable && interactable){
                if(IsTweening()){
                    StopTweens();
                }
                // The midpoint of both fingers acts as a single pan point, and the finger spread
                // drives zoom.
                previousInputPoint=inputPoint=(touch0.position+touch1.position)/2;
                previousInputDistance=inputDistance=(touch0.position-touch1.position).magnitude;
                // One-finger handlers are taken off during a pinch so the two paths do not both
                // move the camera.
                EnableOrDisableSimpleTouch(false);
            }
        }

        void GeneralInput_touchInput_OnDoubleTouchDrag(TouchInfo touch0,TouchInfo touch1){
            if(ui.interactable && interactable){
                inputPoint=(touch0.position+touch1.position)/2;
                inputDistance=(touch0.position-touch1.position).magnitude;
                
                // Also removed on each drag; removing a handler that is not attached does nothing.
                EnableOrDisableSimpleTouch(false);
                ProcessInput();
            }
        }

        void GeneralInput_touchInput_OnDoubleTouchEnd(TouchInfo remainingTouch){
            if(ui.interactable && interactable){
                // Each call adds the handlers again; if none were removed before, they end up
                // attached twice.
                EnableOrDisableSimpleTouch(true);

                if(remainingTouch!=null){
                    // Restarting from the remaining finger stops the view from jumping from the
                    // pinch midpoint to that finger.
                    previousInputPoint=inputPoint=remainingTouch.position;
                    previousInputDistance=inputDistance=0f;
                }

                if(allowButtonsInteraction==false){     // se as interações dos botões estão bloqueadas
                    allowButtonsInteraction=true;       // desbloqueia as interações
                    ui.EnableEventSystem(allowButtonsInteraction);
                }
            }
        }

       /// <summary>
       /// Adds or removes only the one-finger handlers; the two-finger ones stay as OnEnable set
       /// them.
       /// </summary>
       public void EnableOrDisableSimpleTouch(bool state) {
            if(state){//se tá ligando
                GeneralInput.touchInput.OnTouchBegin+=GeneralInput_touchInput_OnTouchBegin; //LIGA OS LISTENERS                               
                GeneralInput.touchInput.OnTouchDrag+=GeneralInput_touchInput_OnTouchDrag;
                GeneralInput.touchInput.OnTouchEnd+=GeneralInput_touchInput_OnTouchEnd;
            }else{//se tá DEsligando
                GeneralInput.touchInput.OnTouchBegin-=GeneralInput_touchInput_OnTouchBegin; //DESLIGA OS LISTENERS
                GeneralInput.touchInput.OnTouchDrag-=GeneralInput_touchInput_OnTouchDrag;
                GeneralInput.touchInput.OnTouchEnd-=GeneralInput_touchInput_OnTouchEnd;               
            }
        }
    }
}
