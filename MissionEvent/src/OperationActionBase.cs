/*
 * Base behaviour for one operation action. A controller hands itself in through awakeActions, a
 * stage is attached with registerStage, and subclasses override the press, release, hit and
 * message hooks. The finger position stored by onPress and onPressing is passed, with the ratio,
 * to the stage's HUD logic in changeWoundReadyRatio. The paint helpers scale a normalized texture
 * position to pixels, draw through TextureDraw and call Apply so the edit shows.
 */
using UnityEngine;

public class OperationActionBase : MonoBehaviour 
{
    protected OperationActionController _opActionController;
    protected OperationStage _operationstage;
    protected WoundHelpersLogic _woundHelperLogic;
    protected Vector2 _lastFingerPos;

    /// <summary>
    /// Last pixel position drawn by either brush helper; it starts at (0,0), so a first brush
    /// stroke exactly at pixel (0,0) is skipped.
    /// </summary>
    private Vector2 _lastTexturePos = new Vector2();
    private int _framesFromLastPaint = 0;
    /// <summary>
    /// Changed positions that paintTextureWithBrushColors skips between draws: 0 draws every time,
    /// and 1 (set under DeviceUtility.useLQ) draws on every other changed position.
    /// </summary>
    private int _framesToNotPaint = 0;

    public virtual void awakeActions(OperationActionController controller)
    {
        _opActionController = controller;

        if (DeviceUtility.useLQ)
            _framesToNotPaint = 1;
	}

    public virtual void internalStart() {}
    public virtual void internalLateUpdate(float dt) {}
    public virtual void onPress(Vector2 fingerPos) 
    {
        // Subclasses that override onPress or onPressing must call the base method, or
        // changeWoundReadyRatio reports a stale finger position.
        _lastFingerPos = fingerPos;
	}
    public virtual void onPressing(Vector2 fingerPos) 
    {
        _lastFingerPos = fingerPos;
    }
    public virtual void onRelease() {}
    public virtual void checkHit(Vector2 fingerPos, MeshFilter filter, RaycastHit hit) {}
    public virtual void EndRoutine() {}

    public void registerStage(OperationStage stage)
    {
        _operationstage = stage;
        // registerStage must run before changeWoundReadyRatio, which dereferences _operationstage.
        _woundHelperLogic = _operationstage.getWoundHelper();
    }

    public virtual SpecialMessages getMistakeMessage() { return SpecialMessages.None; }
    public virtual SpecialMessages getWrongToolMessage() { return SpecialMessages.None; }
    public virtual SpecialMessages getCorrectToolMessage(OperationToolEntries buttonType)
    {
        return SpecialMessages.None;
    }

    protected void paintTextureWithBrush(Texture2D baseTexture, Vector2 texturePos, Texture2D overTexture, Texture2D brush)
    {
        // texturePos is a 0..1 position; (0.5, 0.25) on a 256x128 texture becomes (128, 32), and
        // the int casts then truncate any fraction.
        texturePos.x *= baseTexture.width;
        texturePos.y *= baseTexture.height;

        if (_lastTexturePos != texturePos)
        {
            _lastTexturePos = texturePos;
            TextureDraw.drawTextureInPosWithBrush(baseTexture, (int)texturePos.x, (int)texturePos.y, overTexture, brush);

            // Apply uploads the edited pixels; without it the drawing stays invisible.
            baseTexture.Apply();
        }
    }

    protected void paintTextureWithBrushColors(Texture2D baseTexture, Vector2 texturePos, Color[] texPixels, Color[] brushPixels, Color[] drawTexturePixels, int brushWidth, int texWidth, float[] paintAlphas)
    {
        texturePos.x *= baseTexture.width;
        texturePos.y *= baseTexture.height;

        if (_lastTexturePos != texturePos)
        {
            if (_framesFromLastPaint >= _framesToNotPaint)
            {
                _lastTexturePos = texturePos;
                TextureDraw.drawTextureInPosWithBrushColors(baseTexture, (int)texturePos.x, (int)texturePos.y, texPixels, brushPixels, drawTexturePixels, brushWidth, texWidth, paintAlphas);

                baseTexture.Apply();

                _framesFromLastPaint = 0;
            }
            else
            {
                // A skipped position does not update _lastTexturePos, so the same position can
                // draw on the next call.
                _framesFromLastPaint++;
            }
        }
    }

    protected void paintTexture(Texture2D baseTexture, Vector2 texturePos, Texture2D overTexture)
    {
        texturePos.x *= baseTexture.width;
        texturePos.y *= baseTexture.height;
        // This helper has no repeat check and draws and applies on every call.
        TextureDraw.drawTexture(baseTexture, (int)texturePos.x, (int)texturePos.y, overTexture, false, false);

        baseTexture.Apply();
    }

    protected void paintTextureColors(Texture2D baseTexture, Vector2 texturePos, Color[] texPixels, Color[] overTexturePixels, int texWidth, int overTexWidth, bool rotateX = false, bool rotateY = false)
    {
        texturePos.x *= baseTexture.width;
        texturePos.y *= baseTexture.height;
        TextureDraw.drawTextureInPosColors(baseTexture, (int)texturePos.x, (int)texturePos.y, texPixels, overTexturePixels, texWidth, overTexWidth, rotateX, rotateY);

        baseTexture.Apply();
    }

    protected void changeWoundReadyRatio(float value)
    {
        // Values above 1 are clamped to 1; lower and negative values pass unchanged.
        _operationstage.getHudLogic().changeWoundRatio(Mathf.Min(value, 1f), _lastFingerPos);
    }
}
