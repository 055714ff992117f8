/*
 * An Image that draws with its own material from the "UI/Angled Window" shader. Start and Refresh
 * push the rect's size, the background sprite's texture, an optional tiling pattern and a mask
 * into that material.
 */
using UnityEngine.UI;
using UnityEngine;

[ExecuteInEditMode]
public class UIAngledWindow : Image {
	public Sprite	backgroundTexture;
	public Color	backgroundColor		= Color.white;
	public Texture2D patternTexture;
	public Color	patternIgnoreColor	= Color.white;
	/// <summary>
	/// Pattern tiles are drawn at half their pixel size: a 64-wide texture repeats every 32 units.
	/// </summary>
	const float		patternTilling		= 2f;
	public Texture2D maskTexture;

	Material        theMaterial;
	RectTransform	rectTransform;
	
	protected override void Start(){
		Init();
		SetValues();
	}
		
	public void Refresh(){
		SetValues();
	}
	
	private void Init(){
		if(rectTransform == null){
			rectTransform	= GetComponent<RectTransform>();
		}
		
		if(theMaterial == null){
			// Each instance makes its own material, so one window's values do not affect another.
			theMaterial = new Material(Shader.Find("UI/Angled Window"));
		}
	}

	private void SetValues(){
		overrideSprite = backgroundTexture;

		// Refresh can run before Start, so the material and rect are created here on demand.
		if(theMaterial == null){
			Init();
		}
		
		theMaterial.SetFloat("_ImageWidth", rectTransform.rect.width);
		theMaterial.SetFloat("_ImageHeight", rectTransform.rect.height);

		if(mainTexture != null){
			theMaterial.SetFloat("_MainTexWidth", mainTexture.width);
			theMaterial.SetFloat("_MainTexHeight", mainTexture.height);
			theMaterial.SetTexture("_MainTex", mainTexture);
		}
		
		if(patternTexture != null){
			theMaterial.SetTexture("_TileTex", patternTexture);
			
			Vector2 tilling = new Vector2();
			// The vertical scale follows the rect's aspect so tiles keep their shape: a 400 by 200
			// rect with a 64-wide pattern gives 12.5 and 6.25.
			tilling.x = patternTilling * rectTransform.rect.width / patternTexture.width;
			tilling.y = tilling.x * rectTransform.rect.height / rectTransform.rect.width;
			theMaterial.SetTextureScale("_TileTex", tilling);
			theMaterial.SetColor("_IgnoreColor", patternIgnoreColor);
		}
		
		// Set even when maskTexture is null, which clears an earlier mask.
		theMaterial.SetTexture("_MaskTex", maskTexture);
		
		material = theMaterial;
	}
}
