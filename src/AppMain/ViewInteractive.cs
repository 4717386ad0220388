/*
 * Drives the scene camera from mouse input and face-tracking data. Each frame, Update reads
 * buttons and scroll. Panning, Orbiting and Zooming then move a hidden vCam object or change the
 * orthographic size vOrtSize. CalCameraOffset adds a size offset from tracked expressions, and the
 * real camera copies vCam with its position scaled to the final size. Role changes from
 * RoleManager switch projection, post-processing and lip-sync settings at the end of the frame,
 * then reframe the view. Talking-head roles are moved and scaled themselves instead of the camera,
 * and mapping modes keep a saved pose per role.
 */
using System.Collections.Generic;

namespace AppMain{
    using System;
    using UnityEngine;
    using System.Collections;
    using UnityEngine.Rendering.PostProcessing;
    using LipSync;
    using PelsaNia;

    public class ViewInteractive:MonoBehaviour{
        public PostProcessVolume postProcess;

        public float panningSpeed=2f;
        public float turnSpeed=20f;
        public float zoomSpeed=5f;

        private int lastFrame;
        [HideInInspector]
        public Vector3 lastPosition;
        
        //interaction
        private bool interabled=true;
        /// <summary>
        /// interabled, interMult and moveabled must all be true for Update to do anything.
        /// </summary>
        private bool interMult=true;
        private bool moveabled=true;
        /// <summary>
        /// Cleared in mapping mode so right-drag no longer orbits.
        /// </summary>
        private bool rotabled = true;
        public float sensitivity=1f;
        /// <summary>
        /// Effective multiplier that SensitivitySet derives from sensitivity and the current view
        /// scale before each pan or zoom.
        /// </summary>
        private float sens=1f;
        [HideInInspector]
        public bool is2D=true;
        [HideInInspector]
        public Vector3 defaultPos;
        [HideInInspector]
        public Vector3 defaultAng;
        private bool unlockRotationFlag=true;
        [HideInInspector]
        public float defalutSize2D;
        /// <summary>
        /// Clamp ranges for vOrtSize when zooming 2D roles; Live2D roles may zoom in further, down
        /// to 0.17.
        /// </summary>
        private float orthographic2DSizeMin=1.5f;
        private float orthographic2DSizeMax=70f;
        private float orthographicLive2DSizeMin=0.17f;
        private float orthographicLive2DSizeMax=70f;

        //3d
        [HideInInspector]
        public Vector3 defaultPos3D;
        [HideInInspector]
        public Vector3 defaultPos3D_head;
        [HideInInspector]
        public Vector3 defaultAng3D;
        //offset
        private Vector3 offsetPos;
        public float zoomSpeed3d=10f;
        public float zoomSpeed2d=10f;
        /// <summary>
        /// Dead zones: a new offset target or step is applied only when it differs from the current
        /// value by more than these.
        /// </summary>
        private float flexZ=0.005f;
        private float flexOrt=0.01f;
        [HideInInspector]
        public System.Drawing.Bitmap bitmap;
        private Camera cam;
        public GameObject vCam;

        /// <summary>
        /// Camera pose per roleIndex, saved when leaving mapping preview and restored on the next
        /// entry.
        /// </summary>
        private Dictionary<string,Vector3> mappingTempPosDic=new Dictionary<string, Vector3>();
        private Dictionary<string,Vector3> mappingTempAngDic=new Dictionary<string, Vector3>();
        /// <summary>
        /// Orthographic size of the virtual camera before the face-tracking offsetOrt is added.
        /// </summary>
        public float vOrtSize;
        private float offsetOrt;

        /// <summary>
        /// Fraction of role height framed on reset; topMarginOffset of that fraction is added above
        /// as margin.
        /// </summary>
        [RangeAttribute(0.0f, 1.0f)]
        [SerializeField]
        private float showSize=0.73f;
        private float topMarginOffset=0.1f;
        private float normalFace=0.55f;
        private float flexX;
        private float flexY;

        //Talking head
        public bool isTalkingHead;
        private bool isLive2dRole;

        private static ViewInteractive instance;
        public static ViewInteractive GetInstance(){
            // Searched for in the scene on first use and cached afterwards.
            if(instance==null)
                instance=FindObjectOfType<ViewInteractive>();
            return instance;
        }

        //init
        public void Init(){    
            // Must run before the first Update, because cam and vCam are assigned only here; vCam
            // holds the camera pose without offsets.
            cam=GetComponent<Camera>();
            vCam=new GameObject("VCam");
            vOrtSize=cam.orthographicSize;
            defaultPos=new Vector3(0,0,-14.27f);
            defaultAng=new Vector3(0,0,0);
            defalutSize2D=4;

            // 3Dd
            defaultPos3D=new Vector3(0,1.38f,5.2f);
            defaultPos3D_head = new Vector3(0,1.5f,6.5f);
            defaultAng3D = new Vector3(0,180,0);

            // Role type changes reach OnRoleTypeChanged, which reframes the view.
            RoleManager.OnRoleTypeChanged +=OnRoleTypeChanged;
        }

        private void Update() {
            // Clearing any of these flags freezes the camera entirely, including the face-tracking
            // offsets below.
            if(!interabled||!interMult||!moveabled){
                return;
            }
            if(Input.GetMouseButton(0)||Input.GetMouseButton(2)){
                Panning();
            }
            if(Input.GetMouseButton(1)&&rotabled){
                Orbiting();
            }
            if(Input.mouseScrollDelta!=Vector2.zero){
                Zooming();
            }

                CalCameraOffset();
            // The real size is the virtual size plus the face-tracking offset.
            cam.orthographicSize=vOrtSize+offsetOrt;

            // Scales the position by the size ratio: vOrtSize 4 with offsetOrt 0.4 gives size 4.4
            // and a position 1.1 times vCam's.
            Vector3 oldValue=vCam.transform.position/vOrtSize;
            transform.position=oldValue*cam.orthographicSize;
            transform.rotation=vCam.transform.rotation;
        }

        /// <summary>
        /// Returns zero over UI, and also when the previous call was not in the immediately
        /// preceding frame, so a drag's first frame never jumps from a stale lastPosition.
        /// </summary>
        private Vector3 GetMouseDelta(){
            if(MouseCheck()){
                return Vector3.zero;
            }
            var currentFrame=Time.frameCount;
            var position=Input.mousePosition;
            var delta=Vector3.zero;
            if(currentFrame-lastFrame==1){
                delta=position-lastPosition;                
            }
            lastPosition=position;
            lastFrame=currentFrame;
            // Converts pixels to inches. Screen.dpi is 0 when Unity cannot detect it; 96 is assumed then.
            return delta/(Screen.dpi>0?Screen.dpi:96f);
        }

        //移动视野
        private void Panning(){//pan
            if(MouseCheck()){
                return;
            }
            GameObject curRole=RoleManager.GetCurRole();
            if(curRole==null){
                return;
            }
            SensitivitySet();
            // Example: 96 px at 96 dpi is 1 inch; with panningSpeed 2 and sens 0.4 that moves 2.4
            // units, and in 3D it is divided by 4.
            Vector3 delta=GetMouseDelta()*panningSpeed*sens*3*(is2D?(1):(1/this.defalutSize2D));
            if(isTalkingHead){
                // Talking heads are dragged directly, and the new local position is stored back
                // into the role's saved transform.
                if(RoleManager.GetCurRolePlayerTrans(out RoleTrans playerTrans)){
                    curRole.transform.Translate(delta.x,delta.y,0,Space.World);
                    playerTrans.playerPos=curRole.transform.localPosition;
                }
            }else{
                // The camera moves opposite to the cursor, so the scene follows the drag.
                vCam.transform.Translate(-delta.x,-delta.y,0,Space.World);
            }
        }

        //绕物体旋转
        private void Orbiting(){//orbit
            // Orthographic views do not orbit; right-drag pans instead.
            if(cam.orthographic){
                Panning();
                return;
            }
            GameObject curRole=RoleManager.GetCurRole();
            if(curRole==null){
                return;
            }
            Vector3 delta=GetMouseDelta()*turnSpeed;
                var rolePos=curRole.transform.position;
                // Yaw about world up through the role, then pitch about the real camera's right
                // axis; turnSpeed is degrees per inch of mouse travel.
                vCam.transform.RotateAround(rolePos, Vector3.up, delta.x);
                vCam.transform.RotateAround(rolePos,transform.right, -delta.y);    
        }

        //视角转动
        private void LookAround(){
            // Rotates in place: yaw in world space, pitch in local space.
            Vector3 delta=GetMouseDelta()*turnSpeed;
            vCam.transform.Rotate(0,delta.x,0,Space.World);
            vCam.transform.Rotate(-delta.y,0,0,Space.Self);
        }

        //笼motion
        private void Zooming(){
            if(MouseCheck()){
                return;
            }
            GameObject curRole=RoleManager.GetCurRole();
            if(curRole==null){
                return;
            }
            SensitivitySet();
            if(isTalkingHead){
                if(RoleManager.GetCurRolePlayerTrans(out RoleTrans playerTrans)){
                    // Example: zoomSpeed 5, sens 22 and one scroll step give 0.55, so scale 1
                    // becomes 1.55 and is clamped to 1.5.
                    float addValue=zoomSpeed*sens*Input.mouseScrollDelta.y/200;
                    float curValue=playerTrans.playerScale;
                    // Clamped before and after multiplying, so a stored scale out of range cannot
                    // leak through.
                    curValue=Mathf.Max(curValue,0.5f);
                    curValue=Mathf.Min(curValue,1.5f);
                    curValue*=(1+addValue);
                    curValue=Mathf.Max(curValue,0.5f);
                    curValue=Mathf.Min(curValue,1.5f);
                    playerTrans.playerScale=curValue;

                    curRole.transform.Find("RawImage").GetComponent<TalkHeadRawImg>().SetSize(curValue);
                }
            }else{
                if(is2D){
                    // Scrolling up shrinks the orthographic size, which zooms in.
                    var delta=zoomSpeed*sens*Input.mouseScrollDelta.y;
                    vOrtSize-=delta;
                    if(isLive2dRole){
                        vOrtSize=Mathf.Clamp(vOrtSize, orthographicLive2DSizeMin,orthographicLive2DSizeMax);
                    }else{
                        vOrtSize=Mathf.Clamp(vOrtSize, orthographic2DSizeMin,orthographic2DSizeMax);
                    }
                }else{
                    // Distance is measured in the XZ plane from the world origin.
                    var pos_2dCam=new Vector3(vCam.transform.position.x,0,vCam.transform.position.z);
                    float dis_2dCam=pos_2dCam.magnitude;
                    var delta=zoomSpeed*sens*Input.mouseScrollDelta.y*defalutSize2D;
                    // Moves along world z by delta; scrolling down proceeds only while the sum
                    // stays above 2, and scrolling up only while it stays below 60.
                    if(Input.mouseScrollDelta.y<0){
                        if(dis_2dCam+delta>2){//移近镜头
                            vCam.transform.Translate(0,0,delta,Space.World);
                        }
                    }else if(dis_2dCam+delta<60){//移远镜头
                        vCam.transform.Translate(0,0,delta,Space.World);
                    }
                }
            }
        }

        //灵敏度设置
        private void SensitivitySet(){
            if(RoleManager.GetCurRole()==null){
                return;
            }
            if(isTalkingHead){
                sens=22;
            }else if(is2D){
                // Proportional to the visible size, so a zoomed-out view moves faster; vOrtSize 4
                // gives 0.4 times sensitivity.
                sens=this.sensitivity*(vOrtSize/10);
            }else{
                var pos_2dCam=new Vector3(vCam.transform.position.x,0,vCam.transform.position.z);
                float dis_2dCam=pos_2dCam.magnitude;
                // Half the view height at that distance, relative to 4: fov 60 and distance 5.2
                // give 0.577 × 5.2 / 4 ≈ 0.75.
                var scale=Mathf.Tan(cam.fieldOfView/2*Mathf.Deg2Rad)*dis_2dCam/this.defalutSize2D;
                sens=this.sensitivity*scale;
            }
        }

        private bool MouseCheck(){
            // True while the pointer is over a UI object; needs an active EventSystem.
            return UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
        }

        private void OnRoleTypeChanged(RoleType roleType){
            StartCoroutine(ChangeRoleView(roleType));
        }

        private IEnumerator ChangeRoleView(RoleType roleType){
            // Changes apply at the end of the frame in which the event fired.
            yield return new WaitForEndOfFrame();
            // Post-processing is on only for VRM roles.
            if(roleType==RoleType.VRM){
                postProcess.weight=1;
            }else{
                postProcess.weight=0;
            }
            SetCurRoleType(roleType);
            LipSyncHandler.GetInstance().UpdateConfig(is2D);
            // 2D role types use orthographic projection, all others perspective.
            cam.orthographic=is2D;
            ResetViewWithRole();
        }

        public void ResetViewWithRole(){
            // Frames the role from scratch first, then overlays any pose saved for it.
            ResetView();
            if(RoleManager.GetCurRolePlayerTrans(out RoleTrans playerTrans)){
                if(isTalkingHead){
                    GameObject curRole=RoleManager.GetCurRole();
                    if(curRole!=null){
                        curRole.transform.localPosition=playerTrans.playerPos;
                    }
                }else{
                    vCam.transform.position=playerTrans.playerPos;
                }
                vCam.transform.eulerAngles=playerTrans.playerAng;
                vOrtSize=playerTrans.playerSize;
                // 2D views are forced to face straight ahead, and a saved position with z above -5
                // falls back to defaultPos at z -14.27.
                if(is2D&&!isTalkingHead){
                    vCam.transform.eulerAngles=Vector3.zero;
                    if(vCam.transform.position.z>-5){
                        vCam.transform.position=defaultPos;
                    }
                }
            }
            // Pushes the result to the real camera at once instead of waiting for Update.
            UpdateCamTrans();
        }

        public void ResetView(){
            if(isTalkingHead){
                GameObject curRole=RoleManager.GetCurRole();
                if(curRole==null){
                    return;
                }
                // Offsets the role by half the screen size minus half the base image size, with y
                // negated, and resets its scale to 1.
                curRole.transform.localPosition=new Vector2(Screen.width/2-TalkHeadRawImg.BASE_WIDTH/2,-(Screen.height/2-TalkHeadRawImg.BASE_HEIGHT/2));
                Transform rawImg=curRole.transform.Find("RawImage");
                if(rawImg!=null){
                    rawImg.GetComponent<TalkHeadRawImg>().SetSize(1);
                }
            }else if(is2D){
                vCam.transform.position=defaultPos;
                vCam.transform.eulerAngles=defaultAng;
                vOrtSize=defalutSize2D;
                // Example: a role 2 high with top at 2 gives _showSize 1.46 and margin 0.146, so
                // vOrtSize is 0.803 and the camera rises to 1.416.
                if(RoleManager.GetCurRoleMeshBorders(out Bounds bounds)){
                    Vector3 roleSize=bounds.max-bounds.min;
                    if(!roleSize.Equals(Vector3.zero)){
                        var _showSize=roleSize.y*showSize;
                        var _topMarginOffset=_showSize*topMarginOffset;
                        vOrtSize=(_showSize+_topMarginOffset)/2;
                        vCam.transform.position+=(bounds.max.y-_showSize/2+_topMarginOffset)*Vector3.up;
                    }
                }
            }else{
                vCam.transform.position=defaultPos3D;
                vCam.transform.eulerAngles=defaultAng3D;
                if(RoleManager.GetCurRoleMeshBorders(out Bounds bounds)){
                    Vector3 roleSize=bounds.max-bounds.min;
                    if(!roleSize.Equals(Vector3.zero)){
                        // Distance at which 73% of the height plus 10% margin fills the view:
                        // height 1.6 and fov 60 give about 1.11.
                        var _showSize=roleSize.y*showSize*(1+topMarginOffset)/Mathf.Cos(defaultAng3D.x*Mathf.Deg2Rad)/2/Mathf.Tan(cam.fieldOfView/2*Mathf.Deg2Rad);
                        float divAng=defaultAng3D.x + cam.fieldOfView / 2; 
                        Vector3 divDir=new Vector3(0,Mathf.Sin(divAng*Mathf.Deg2Rad),Mathf.Cos(divAng*Mathf.Deg2Rad));
                        // The camera sits along the ray at half the field of view above
                        // horizontal, raised by the unshown 27% of the height; height 1.6 gives
                        // roughly (0, 0.99, 0.96).
                        vCam.transform.position=divDir*_showSize+roleSize.y*(1-showSize)*Vector3.up;
                    }
                }
            }
        }

        public void LockRotationView(bool value){
            unlockRotationFlag=value;
        }

        public void SetInterabled(bool value){
            interabled=value;
        }

        public void SetMultPlayerInterabled(bool value){
            interMult=value;
        }

        public void SetMoveabled(bool value){
            moveabled=value;
        }

        /// <summary>
        /// Copies the virtual pose directly, without the face-tracking offsets that Update applies.
        /// </summary>
        private void UpdateCamTrans(){
            transform.position=vCam.transform.position;
            transform.rotation=vCam.transform.rotation;
            cam.orthographicSize=vOrtSize;
        }

        public void SetView(RoleTrans trans){
            vCam.transform.position=trans.playerPos;
            vCam.transform.eulerAngles=trans.playerAng;
            vOrtSize=trans.playerSize;
            UpdateCamTrans();
        }

        public void EnterMappingMode(){
            var height=RoleManager.GetCurRoleHeight();
            // Places the camera near head height, 0.35 to the side, facing the role.
            vCam.transform.position=new Vector3(defaultPos3D_head.x+0.35f,height,defaultPos3D_head.z);
            vCam.transform.eulerAngles=defaultAng3D;
            rotabled=false;
        }

        public void EnterMappingPreviewMode(){
            var flag=true;
            var key=SceneData.data.cache.roleIndex;
            // Falls back to ResetView only when neither a position nor an angle was saved for this
            // roleIndex.
            if(mappingTempPosDic.TryGetValue(key,out Vector3 pos)){
                vCam.transform.position=pos;
                flag=false;
            }
            if(mappingTempAngDic.TryGetValue(key,out Vector3 ang)){
                    vCam.transform.eulerAngles=ang;
                    flag=false;
                }
            if(flag){
                ResetView();
            }
        }

        public void ExitMappingPreviewMode(){
            var key=SceneData.data.cache.roleIndex;
            // Insert or overwrite the pose for the current roleIndex.
            if(mappingTempPosDic.ContainsKey(key))
                mappingTempPosDic[key]=vCam.transform.position;
            else
                mappingTempPosDic.Add(key,vCam.transform.position);
            if(mappingTempAngDic.ContainsKey(key))
                mappingTempAngDic[key]=vCam.transform.eulerAngles;
            else
                mappingTempAngDic.Add(key,vCam.transform.eulerAngles);
            // Returns to the mapping pose once the preview pose is stored.
            EnterMappingMode();
        }

        public void ExitMappingMode(){
            ResetViewWithRole();
            rotabled=true;
        }

        public void SetCurRoleType(RoleType type){
            // Default, VRM and MMD are 3D; every other type counts as 2D.
            is2D=!(type==RoleType.Default||type==RoleType.VRM||type==RoleType.MMD);
            isLive2dRole=type==RoleType.Live2D;
            isTalkingHead=type==RoleType.TALKINGHEAD;
        }

        public void CalCameraOffset(){
            // 3D views get no offsets at all.
            if(!is2D){
                offsetPos=Vector3.zero;
                offsetOrt=0;
                return;
            }
            
                // Without a tracked face the previous offsets are kept unchanged.
                if(!PelsaNiaHandler.GetInstance().Inited||!PelsaNiaHandler.GetInstance().HasFace){
                    return;
                }

                var extendData=PelsaNiaHandler.GetInstance().CurExtendData;

                float blendshape_0=extendData.miscs[0];
                float blendshape_1=extendData.miscs[1];
                float blendshape_2=extendData.miscs[2];
                float blendshape_3=extendData.miscs[3];
                float blendshape_4=extendData.miscs[4];
                float blendshape_5=extendData.miscs[5];
                float blendshape_6=extendData.miscs[6];
                float blendshape_7=extendData.miscs[7];

                // Each pair of the eight misc values becomes one signed difference per axis.
                var delta_up_down=blendshape_1-blendshape_0;
                var delta_left_right=blendshape_3-blendshape_2;
                var delta_tonger_1=blendshape_5-blendshape_4;
                var delta_tonger_2=blendshape_7-blendshape_6;

                var scale=PelsaNiaHandler.GetInstance().CurFace.scale;

                var factorXY=0.05f;
                var factorZ=0.05f;

                var vCamDis=new Vector3(vCam.transform.position.x,0,vCam.transform.position.z).magnitude;

                var _new=offsetPos;
                
                //xy
                var xyz=is2D?5:1;
                // Signed square keeps direction but damps small values: a difference of 0.2 gives
                // 0.04 × 0.05 × 5 = 0.01.
                var x=(
                    (Mathf.Sign(delta_tonger_2)*Mathf.Pow(delta_tonger_2,2))+
                    (Mathf.Sign(delta_left_right)*Mathf.Pow(delta_left_right,2))
                )*factorXY*xyz;
                if(Mathf.Abs(offsetPos.x-x)>flexX){
                    _new.x=x;
                }
                
                var y=(Mathf.Sign(delta_up_down)*Mathf.Pow(delta_up_down,2))*factorXY*xyz;
                if(Mathf.Abs(offsetPos.y-y)>flexY){
                    _new.y=y;
                }
                
                //z 2D镜头缩放
                var delta=normalFace-scale/2;
                var z=is2D?0:(delta*vCamDis);
                if(Mathf.Abs(offsetPos.z-z)>flexZ){
                    _new.z=z;
                }
                //z 2D镜头缩放
                
                offsetPos=Vector3.Lerp(offsetPos,_new,zoomSpeed3d*Time.deltaTime);

                if(is2D){
                    var orthographicSize=cam.orthographicSize;
                    var scaleRef=normalFace-scale/2;
                    var sizeRef=orthographicSize*scaleRef;
                    // Example: scale 1 and size 4 give a target of 4 × 0.05 = 0.2; each frame
                    // moves zoomSpeed2d × deltaTime (about 0.16) of the way, and only steps above
                    // 0.01 apply.
                    var offset=Mathf.Lerp(offsetOrt,sizeRef,zoomSpeed2d*Time.deltaTime);
                    if(Mathf.Abs(offsetOrt-offset)>flexOrt){
                        offsetOrt=offset;
                    }
                }
        }
    }   
}
