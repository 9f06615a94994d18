/*
 * Creates and caches Unity materials per colour key, with shaders chosen by the global render
 * mode. Init must run before GetMaterial: it picks the opaque and transparent shaders, loads the
 * matcap texture and empties the cache, so a key is reused only among calls made since the last
 * Init.
 */
using UnityEngine;

using System.Collections.Generic;

public class BELVAVAN_mat : MonoBehaviour
{
	static Shader currentShaderOpaque 		= Shader.Find("Specular");
	static Shader currentShaderTransparent 		= Shader.Find("Transparent/Diffuse");
	static Texture2D matcap = null;
	/// <summary>
	/// GetMaterial returns the stored instance for a repeated key, whatever colour is passed.
	/// </summary>
	public static Dictionary<string,Material> sharedMaterials = new Dictionary<string,Material>();
	
	// Use this for initialization
	public static void Init()
	{
		sharedMaterials.Clear();
		// A mode not listed keeps the shaders from the previous Init or from the static
		// initialisers.
		switch (GLB.renderMode)
		{
			case GLB.BELVAVAN_RenderMode.MatCap:
	currentShaderOpaque = Shader.Find("BELVAVAN/BELVAVAN MatCap_NEW");
	currentShaderTransparent = Shader.Find("Transparent/Diffuse");
	break;
			case GLB.BELVAVAN_RenderMode.Legacy:
	currentShaderOpaque = Shader.Find("Specular");
	currentShaderTransparent = Shader.Find("Transparent/Diffuse");
	break;
			case GLB.BELVAVAN_RenderMode.PBR:
	currentShaderOpaque = Shader.Find("Standard");
	currentShaderTransparent = Shader.Find("Standard");
	break;
			case GLB.BELVAVAN_RenderMode.DS:
	currentShaderOpaque = Shader.Find("Ciconia Studio/Double Sided/Standard/Diffuse Bump");
	currentShaderTransparent = Shader.Find("Ciconia Studio/Double Sided/Transparent/Diffuse Bump2");
	break;
			case GLB.BELVAVAN_RenderMode.FLAT:
	currentShaderOpaque = Shader.Find("Flat With Shadows");
	currentShaderTransparent = Shader.Find("Transparent/Diffuse");
	break;
		}
		matcap = (Texture2D)Resources.Load ("Textures/MC Frontlit");
		
	}
	
	public static void CleanUp()
 	{
     Resources.UnloadUnusedAssets();
	} 
	
	/// <summary>
	/// Builds a material the first time a key is used: alpha below 1 takes the transparent shader,
	/// switched to transparent blending in PBR mode; opaque PBR materials get glossiness 0.6 and
	/// metallic 0.75, and MatCap ones the matcap texture.
	/// </summary>
	public static Material GetMaterial(string materialKey, Color color)
	{
		if (sharedMaterials.ContainsKey(materialKey))
		{
			return sharedMaterials[materialKey];
		}
		
		Material material;
		if (color.a < 1f)
		{
			material = new Material(currentShaderTransparent);
			switch(GLB.renderMode)
			{
				case GLB.BELVAVAN_RenderMode.PBR:
					PBRUtils.ChangeRenderMode(material, PBRUtils.BlendMode.Transparent);
					material.SetFloat("_Glossiness", 0f);
					material.SetFloat("_Metallic", 0f);
				break;
			}
			 
		} else
		{
			material = new Material(currentShaderOpaque);
			switch(GLB.renderMode)
			{
				case GLB.BELVAVAN_RenderMode.PBR:
					material.SetFloat("_Glossiness", 0.6f);
					material.SetFloat("_Metallic", 0.75f);
				break;
				case GLB.BELVAVAN_RenderMode.MatCap:
					material.SetTexture("_MatCap", matcap);
					material.SetFloat("_Shininess", 0.2f);
				break;
			}
			
		}
		
		material.name = materialKey;
		material.color = color;
		sharedMaterials.Add(materialKey, material);
		
		return sharedMaterials[materialKey];
	}
	
}
