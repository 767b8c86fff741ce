/*
 * Serialisable pairing of a wound helper type with its UI transforms.
 */
using System;
using UnityEngine;

[Serializable]
public class WoundTutorialObject
{
	public WoundHelpersLogic.HelperType helperType;

	public RectTransform[] helperTransforms;
}
