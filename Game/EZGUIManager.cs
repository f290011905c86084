using UnityEngine;

/// <summary>
/// Holds what the EZ GUI plug-in shares, such as the font material of new texts.
/// </summary>
public class EZGUIManager : MonoBehaviour
{
	public Material defaultFontMaterial;
}
