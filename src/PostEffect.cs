/*
 * Full-screen camera image effect. OnEnable builds three materials from shaders found by name,
 * plus two 128x128 render textures; OnDisable destroys them all. Each frame, OnRenderImage runs
 * the source through the splitter shader into rtSplitter and then blurs it by ping-ponging between
 * rtSplitter and rtBlur. It then composites the original source with the blurred texture, the
 * overlay texture and BSCModifier into dest. Start turns the component off on slow devices or at
 * low quality levels, which in turn releases its resources.
 */
using UnityEngine;

/// <summary>
/// Пост-эффект добавляет цветовые сплиттеры, блюр и дополнительное изображение, можно использовать для отображения хроматических
/// аберраций, оптические искажения.
/// Может добавлять дополнительное изображение, можно использовать для передачи разноцветного шума при напряжённом дыхании/окуляре в шлеме
/// </summary>
[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
public class PostEffect : MonoBehaviour {

	public Vector3 BSCModifier = new Vector3(1.0f, 1.0f, 1.0f);
	
	// Интенсивность сплиттера
	public float SplitIntensity = 1;
	public Texture2D overlayTexture;
	
	public float blurRadius = 1;
	public float blurIntensity = 1;
	public int blurStep = 2;
	public float blurBrightness = 1.25f;
	[HideInInspector]
	public float sampleDistance;
	
	// Размер рендертекстур,
	const int RT_SIZE = 128;
	
	// ID шейдерных проперти
	int idSplitter;
	int idUVStep;
	int idModChannel;
	int idModColor;
	int idBlurInt;
	int idBlurTex;
	int idOverlayTex;
	int idSampleDist;
	int idBlurBrightness;
	
	// Шейдеры
	Shader shaderColor;
	Shader shaderSplitter;
	Shader shaderBlur;
	Shader shaderDepth;
	
	// Материалы шейдеров
	Material matColor;
	Material matSplitter;
	Material matBlur;
	
	// Рендертекстуры
	RenderTexture rtSplitter;
	RenderTexture rtBlur;
	
	// Удаление материалов
	void ReleaseMaterials() {
		if (matColor != null) {
			DestroyImmediate(matColor);
			matColor = null;
		}
		if (matSplitter != null) {
			DestroyImmediate(matSplitter);
			matSplitter = null;
		}
		if (matBlur != null) {
			DestroyImmediate(matBlur);
			matBlur = null;
		}
	}
	
	// Создание материалов
	void CreateMaterials() {
		
		// Destroys any materials left from an earlier enable, so repeated enable cycles do not
		// pile up Material objects.
		ReleaseMaterials ();
		
		shaderColor = Shader.Find("Scribe/PostEffect/ColorModifier");
		shaderSplitter = Shader.Find("Scribe/PostEffect/ColorSplitter");
		shaderBlur = Shader.Find("Scribe/PostEffect/Blur");

		idSplitter = Shader.PropertyToID("_Splitter");
		idUVStep = Shader.PropertyToID("_UvStep");
		idModChannel = Shader.PropertyToID("_ModChannel");
		idModColor = Shader.PropertyToID("_ModColor");
		idBlurInt = Shader.PropertyToID("_BlurInt");
		idBlurTex = Shader.PropertyToID("_BlurTex");
		idOverlayTex = Shader.PropertyToID("_OverlayTex");
		idSampleDist = Shader.PropertyToID("_SampleDist");
		idBlurBrightness = Shader.PropertyToID("_Brightness");
		
		matColor = new Material(shaderColor);
		matSplitter = new Material(shaderSplitter);
		matBlur = new Material(shaderBlur);

	}
	
	void ReleaseTextures() {
		if(rtSplitter != null) {
			DestroyImmediate(rtSplitter);
			rtSplitter = null;
		}
		
		if(rtBlur != null) {
			DestroyImmediate(rtBlur);
			rtBlur = null;
		}
	}
	
	void CreateTextures() {
		
		ReleaseTextures();
		
		// Both targets are a fixed 128x128 with no depth buffer, whatever the screen size, so
		// blurRadius is measured in texels of this size.
		rtSplitter = new RenderTexture(RT_SIZE, RT_SIZE, 0);
		rtBlur = new RenderTexture(RT_SIZE, RT_SIZE, 0);
	}

    public void Start() {

        // Setting enabled to false runs OnDisable, which frees the materials and textures that
        // OnEnable created. Setting it to true runs OnEnable if the component was off.
        if (CGame.IsSlowDevice() || QualitySettings.GetQualityLevel() < 2)
        {
            enabled = false;
        }

        else
            enabled = true;

    }

	void OnEnable() {
		CreateMaterials();
		CreateTextures();
	}
	
	void OnDisable() {
		ReleaseMaterials();
		ReleaseTextures();
	}
	
	void OnRenderImage(RenderTexture src, RenderTexture dest) {

        if (dest != null) {
            // Marks the old contents of dest as not needed before it is fully overwritten by the
            // final blit.
            dest.DiscardContents();
        }

		matSplitter.SetFloat(idSplitter, SplitIntensity);
		
		rtSplitter.DiscardContents();
		Graphics.Blit(src, rtSplitter, matSplitter);
			
		matBlur.SetFloat(idBlurBrightness, blurBrightness);
		// Each iteration does one horizontal and one vertical blit, and the result always lands
		// back in rtSplitter, which is why rtSplitter is bound as the blur texture below. For
		// example, blurStep 2 makes four blits; blurStep 0 leaves the unblurred splitter output.
		for(int i = 0; i < blurStep; i++) {
			// The UV step is blurRadius divided by the texture size. For example, blurRadius 1
			// gives 1/128, about 0.0078, which is one texel.
			matBlur.SetVector(idUVStep, new Vector2(blurRadius / RT_SIZE, 0));
			rtBlur.DiscardContents();
			Graphics.Blit(rtSplitter, rtBlur, matBlur);
			
			matBlur.SetVector(idUVStep, new Vector2(0, blurRadius / RT_SIZE));
			rtSplitter.DiscardContents();
			Graphics.Blit(rtBlur, rtSplitter, matBlur);
		}
		
		matColor.SetVector(idModColor, BSCModifier);
		matColor.SetFloat(idBlurInt, blurIntensity);
		matColor.SetTexture(idBlurTex, rtSplitter);
		matColor.SetTexture(idOverlayTex, overlayTexture);
		matColor.SetFloat(idSampleDist, sampleDistance);
		
		// The final pass reads the original src, not the splitter result; the blurred image enters
		// only through the _BlurTex texture.
		Graphics.Blit(src, dest, matColor, 0);
		
	}
}
