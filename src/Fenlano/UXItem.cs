/*
 * Base for edit-mode builders that set up UI components on their own object. In the editor it
 * constructs once, then reacts to inspector toggles each frame; in play mode it refreshes once and
 * removes itself. Subclass Construct and Refresh overrides do their own work and call the base
 * last.
 */
using UnityEngine;
using TMPro;
using CaltaLia;

namespace Fenlano {
	[ExecuteInEditMode]
	public class UXItem : MonoBehaviour {
		private RectTransform	_rectTransform;
		public RectTransform rectTransform {
			get {
				if(_rectTransform == null) {
					_rectTransform	= GetComponent<RectTransform>();
				}
				
				return _rectTransform;
			}
		}
		
		public bool autoRefresh;
		public static bool refreshOnUpdate	= false;
		public UIItem targetItem;
		protected bool autoCreateTargetItem	= true;
		[Space(3)]
		[Header("- Actions -")]
		[Space(3)]
		public bool doClean;
		public bool doConstruct;
		public bool doRefresh;
		[HideInInspector]
		public bool constructed;
		
		/// <summary>
		/// At runtime only this builder component is destroyed, leaving the components it built in
		/// place.
		/// </summary>
		private void Start(){
			if(Application.isPlaying){
				Refresh();
				Destroy(this);
			} else {
				if(!constructed){
					Construct();
				}
			}
		}
		
		private void Update(){
			// autoRefresh is overwritten every frame from the static flag, so setting it in the
			// inspector does not last.
			autoRefresh				= refreshOnUpdate;

			// The do flags act as one-shot buttons, run in the order clean, construct, refresh;
			// Construct sets doRefresh, so a construct is followed by a refresh in the same
			// Update.
			if(doClean){
				Clean();
				doClean		= false;
			}

			if(doConstruct){
				Construct();
				doConstruct	= false;
			}
			
			if(doRefresh){
				Refresh();
				doRefresh	= false;
			}

			if(refreshOnUpdate){
				Refresh();
			}
		}
		
		public virtual void Refresh(){
			if(constructed){
				if(targetItem != null){
					targetItem.Refresh();
					// Resets the target's scale to one after its refresh.
					targetItem.rectTransform.localScale	= Vector3.one;
				}
			}
		}
		
		public virtual void Construct(){
			// Subclasses that clear autoCreateTargetItem only pick up an existing UIItem, leaving
			// targetItem null when there is none.
			if(autoCreateTargetItem){
				targetItem		= gameObject.GetOrAddComponent_<UIItem>();
			} else {
				targetItem	= gameObject.GetComponent<UIItem>();
			}
			
			constructed		= true;
			doRefresh		= true;
		}
		
		protected virtual void Clean(){
			constructed		= false;
		}
	}
}
