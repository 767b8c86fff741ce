/*
 * Base for QTE elements: init stores the owning block and difficulty and disables myAnimator, and
 * startQte records the part index that is later reported through onEndQte.
 */
using UnityEngine;

public class QteElementBase : MonoBehaviour
{
	public Animator myAnimator;

	public Animator buttonAnimator;

	protected int _difficulty;

	protected QteBlock _qteBlock;

	protected int _qteNumber;

	public virtual void init(QteBlock qteB, int difficulty)
	{
		_qteBlock = qteB;
		if (myAnimator != null)
		{
			myAnimator.enabled = false;
		}
		if (buttonAnimator != null)
		{
			buttonAnimator.SetTrigger("Idle");
		}
		_difficulty = difficulty;
	}

	public virtual void startQte(int qteNumber)
	{
		_qteNumber = qteNumber;
		if (myAnimator != null)
		{
			myAnimator.enabled = false;
		}
	}

	public virtual void internalUpdate(float dt)
	{
	}
}
