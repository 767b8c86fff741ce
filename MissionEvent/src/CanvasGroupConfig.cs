/*
 * Shows or hides a CanvasGroup by alpha, allowing interaction and raycasts only when both
 * Interactable and the requested state are true.
 */
using System;
using UnityEngine;

[Serializable]
public class CanvasGroupConfig
{
	[SerializeField] CanvasGroup canvas;
	[SerializeField] bool Interactable;
	[SerializeField, Range(0f, 1f)] float enabledAlpha = 1f;

	public void SetActive(bool state)
	{
		if (canvas != null)
		{
			canvas.alpha = !state ? 0f : enabledAlpha;
			canvas.interactable = !Interactable ? false : state;
			canvas.blocksRaycasts = canvas.interactable;
		}
	}

	public bool IsActive
	{
		// Requires alpha of exactly 1, so an enabledAlpha below 1 reads as inactive even after
		// SetActive(true).
		get { return canvas != null && Mathf.Approximately(canvas.alpha, 1f); }
	}
}
