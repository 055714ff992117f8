/*
 * Sets up a clickable bubble window. Construct adds UIWindowBubble with a Button, a "Content"
 * child rect and a UIAngledWindow background. Refresh marks it as a Bubble window that is not
 * registered.
 */
using UnityEngine;
using UnityEngine.UI;
using CaltaLia;

namespace Fenlano {
	public class UXWindowBubble : UXItem {

		[Space(3)]
		[Header("- Properties -")]
		[Space(3)]
		[HideInInspector]
		public UIWindowBubble uiWindowBubble;

		public override void Construct(){
			uiWindowBubble				= gameObject.GetOrAddComponent_<UIWindowBubble>();
			uiWindowBubble.button		= gameObject.GetOrAddComponent_<Button>();
			
			GameObject content;
			Transform contentTransform	= transform.Find("Content");
			
			if(contentTransform == null){
				// An existing "Content" child is reused, keeping whatever is inside it.
				content					= new GameObject("Content");
			} else {
				content					= contentTransform.gameObject;
			}
			
			content.transform.SetParent(rectTransform, false);
			uiWindowBubble.content		= content.GetOrAddComponent_<RectTransform>();

			UIAngledWindow angledWindow	= gameObject.GetOrAddComponent_<UIAngledWindow>();

			// Only a freshly created object is renamed and gets a 200 by 200 content size, so a
			// rebuild keeps a size set by hand.
			if(gameObject.name == "GameObject"){
				gameObject.name			= "BubbleWindow";
				uiWindowBubble.content.sizeDelta = Vector2.one * 200;
			}
			
			base.Construct();
		}
		
		protected override void Clean(){
			// Children such as Content are not destroyed here, and UIWindowBubble is passed along
			// with this class.
			Utils.DestroyAllComponents(gameObject, true,
				typeof(UXWindowBubble),
				typeof(UIWindowBubble));
			
			constructed	= false;
		}

		public override void Refresh(){
			if(constructed){
				// Set on every refresh, so changing either value directly on the runtime component
				// does not last.
				uiWindowBubble.type				= UIWindow.WindowType.Bubble;
				uiWindowBubble.registeredWindow	= false;
			}
			
			base.Refresh();
		}
	}
}
