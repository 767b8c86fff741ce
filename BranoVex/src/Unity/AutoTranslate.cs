using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace BranoVex.Unity
{
    /// <summary>
    /// Behavior to make UI Text component localization easier.
    /// </summary>
    public class AutoTranslate : MonoBehaviour
    {
        /// <summary>
        /// Key looked up in the translation data; an empty value disables translation for this
        /// component.
        /// </summary>
        public string Zallezo_ID;
        internal bool isOnScreen;
        /// <summary>
        /// Last translated string, reported with the on-screen position.
        /// </summary>
        internal string value;

        private AutoTranslate(){
        }

        public bool IsOnScreen  {
            get {
                return isOnScreen;
            }
        }


        // Use this for initialization
        void Awake ()
        {
            // Runs in both Awake and OnEnable, so a label is translated on creation and again each
            // time it is re-enabled.
            TranslateTextComponent ();
            return;
        }

        /// <summary>
        /// Reloads the text of a UI text component if the gameObject is enabled.
        /// </summary>
        void OnEnable ()
        {
            TranslateTextComponent ();
        }


        /// <summary>
        /// Manually translates the text of a UI Text or TextMesh component.
        /// </summary>
        public void TranslateTextComponent ()
        {
            // Without an ID there is nothing to look up, so the label keeps its current text.
            if (String.IsNullOrEmpty (Zallezo_ID)) {
                ALLog.Warn ("Please specify an Zallezo_ID for autotranslate to work!");
                return;
            }
            Text text = gameObject.GetComponent<Text> ();
            String translatedText;
            if (text != null) {
                // The current label text is passed as the fallback, so an untranslated key leaves
                // the text as it was.
                translatedText = Zallezo.GetString (Zallezo_ID, text.text);
                ALLog.Debug ("Autotranslate translating ui text : " + Zallezo_ID + " : " + translatedText + " type : " + text.GetType ());
                text.text = value = translatedText;
            } else {
                // TextMesh is only checked when no UI Text is present; a GameObject with both is
                // handled as UI Text.
                TextMesh textMesh = gameObject.GetComponent<TextMesh> ();
                if (textMesh != null) {
                    translatedText = Zallezo.GetString (Zallezo_ID, textMesh.text);
                    ALLog.Debug ("Autotranslate translating ui text : " + Zallezo_ID + " : " + translatedText + " type : " + textMesh.GetType ());
                    textMesh.text = value = translatedText;
                }
            }
        }

        /// <summary>
        /// Converts a position from world space to screen space in either overlay / camera mode.
        /// </summary>
        /// <returns>The to screen point projected.</returns>
        /// <param name="camera">Relevant camera.</param>
        /// <param name="worldPos">World position.</param>
        internal Vector2 WorldToScreenPointProjected (Camera camera, Vector3 worldPos)
        {
            // calculate the dot product
            var dot = Vector3.Dot (camera.transform.forward, worldPos - camera.transform.position);
            // in the case where the dot product is negative, we know that the sprite is behind us.
            if (dot <= 0) {
                
                // reflect the world position through the transform position.
                // reflect is normalized so mulitply it by 1.01 to slightly overshoot on the way back.
                var toProject = 1.01f * Vector3.Dot (camera.transform.forward, worldPos - camera.transform.position) * camera.transform.forward;
                // Subtracting 1.01 times the forward component moves a point behind the camera to
                // just in front of it. A point 5 units behind ends up 0.05 units in front, so
                // WorldToScreenPoint does not return a mirrored position.
                worldPos = camera.transform.position + (worldPos - camera.transform.position - toProject);
            }
            return RectTransformUtility.WorldToScreenPoint (camera, worldPos);

        }

        /// <summary>
        /// Gets the string position.
        /// </summary>
        /// <returns>The string position.</returns>
        internal ALStringPosition GetStringPosition ()
        {
            // Reset on every call; only corners that fall inside the screen rectangle set it
            // again.
            isOnScreen = false;
            Text text = gameObject.GetComponent<Text> ();
            ALStringPosition pos = null;
            // Screen-sized rectangle in pixels, origin bottom-left, used for the visibility test.
            Rect rectCanvas = new Rect (0, 0, Screen.width, Screen.height);


            if (text != null) {
                Vector3[] corners = new Vector3[4];
                Vector3 lowerRight = Vector3.zero;
                Vector3 upperLeft = Vector3.zero;
                text.rectTransform.GetWorldCorners (corners);

                // Assumes the Text sits under a Canvas; with none, c is null and reading
                // renderMode throws.
                Canvas c = GetComponentInParent<Canvas> ();

                for (int i = 0; i < corners.Length; i++) {
                    Vector3 local = corners [i];

                    if (c.renderMode == RenderMode.ScreenSpaceOverlay) {
                            // we do nothing because the corners are already in screen space

                    } else if (c.renderMode == RenderMode.ScreenSpaceCamera) {
                        // if overlay mode is screen camera or world then we use camera overlay to convert coordinates into screen space
                        local = WorldToScreenPointProjected (c.worldCamera, corners [i]);

                    } else if (c.renderMode == RenderMode.WorldSpace) {
                        // if overlay mode is screen camera or world then we use camera overlay to convert coordinates into screen space
                        local = WorldToScreenPointProjected (Camera.main, corners [i]);
                    }

                    // Vector3.zero marks "not yet set", so a corner lying exactly at the origin is
                    // not used as a starting value and is only merged in later.
                    if (lowerRight.Equals (Vector3.zero)) {
                        lowerRight = local;
                    } else {
                        lowerRight = Vector3.Max (lowerRight, local);
                    }

                    if (upperLeft.Equals (Vector3.zero)) {
                        upperLeft = local;
                    } else {
                        upperLeft = Vector3.Min (upperLeft, local);
                    }

                    // at least one point inside rectCanvas means we are on screen
                    if (rectCanvas.Contains (local)) {
                        isOnScreen = true;
                    }

                }
                // Despite the names, lowerRight holds the component-wise maximum and upperLeft the
                // minimum.
                int calcWidth = Mathf.RoundToInt (lowerRight.x - upperLeft.x);
                int calcHeight =  Mathf.RoundToInt (lowerRight.y - upperLeft.y);
                int calcX = Mathf.RoundToInt (upperLeft.x);
                // Turns the bottom-up screen y into a top-down y. With screen height 1080 and a
                // top edge at 900, calcY is 180.
                int calcY = Mathf.RoundToInt (rectCanvas.height - lowerRight.y);
                    
                pos = new ALStringPosition (Zallezo_ID, value, calcX, calcY, calcWidth, calcHeight);
               

            } else {
                TextMesh textMesh = gameObject.GetComponent<TextMesh> ();
                if (textMesh != null) {
                    // Needs a Renderer on the same object; eight bounding-box corners are
                    // projected and their 2D extent is taken.
                    Bounds bounds = textMesh.GetComponent<Renderer> ().bounds;
                    Vector3 boundsCenter = bounds.center;
                    Vector3 boundsExtents = bounds.extents;
                    Vector2[] extentPoints = new Vector2[] { 
                        WorldToGUIPoint (new Vector3 (boundsCenter.x - boundsExtents.x, boundsCenter.y - boundsExtents.y, boundsCenter.z - boundsExtents.z)),
                        WorldToGUIPoint (new Vector3 (boundsCenter.x + boundsExtents.x, boundsCenter.y - boundsExtents.y, boundsCenter.z - boundsExtents.z)),
                        WorldToGUIPoint (new Vector3 (boundsCenter.x - boundsExtents.x, boundsCenter.y - boundsExtents.y, boundsCenter.z + boundsExtents.z)),
                        WorldToGUIPoint (new Vector3 (boundsCenter.x + boundsExtents.x, boundsCenter.y - boundsExtents.y, boundsCenter.z + boundsExtents.z)),
                        WorldToGUIPoint (new Vector3 (boundsCenter.x - boundsExtents.x, boundsCenter.y + boundsExtents.y, boundsCenter.z - boundsExtents.z)),
                        WorldToGUIPoint (new Vector3 (boundsCenter.x + boundsExtents.x, boundsCenter.y + boundsExtents.y, boundsCenter.z - boundsExtents.z)),
                        WorldToGUIPoint (new Vector3 (boundsCenter.x - boundsExtents.x, boundsCenter.y + boundsExtents.y, boundsCenter.z + boundsExtents.z)),
                        WorldToGUIPoint (new Vector3 (boundsCenter.x + boundsExtents.x, boundsCenter.y + boundsExtents.y, boundsCenter.z + boundsExtents.z))
                    };
                    Vector2 min = extentPoints [0];
                    Vector2 max = extentPoints [0];
                    foreach (Vector2 v in extentPoints) {
                        min = Vector2.Min (min, v);
                        max = Vector2.Max (max, v);

                        // at least one point inside canvas means we are on screen
                        if (rectCanvas.Contains (v)) {
                            isOnScreen = true;
                        }
                    }
                    int calcWidth = Mathf.RoundToInt(max.x - min.x);
                    int calcHeight =  Mathf.RoundToInt (max.y - min.y);
                    int calcX = Mathf.RoundToInt (min.x);
                    // WorldToGUIPoint already returns top-down y, so min.y is used directly with
                    // no flip.
                    int calcY = Mathf.RoundToInt (min.y);

                    pos = new ALStringPosition (Zallezo_ID, value, calcX, calcY, calcWidth, calcHeight);

                }

            }
            // Null when the object has neither Text nor TextMesh.
            return pos;
        }

        private static Vector2 WorldToGUIPoint (Vector3 world)
        {
            Vector2 screenPoint = Camera.main.WorldToScreenPoint (world);
            // Flips y so the origin is at the top left.
            screenPoint.y = Screen.height - screenPoint.y;
            return screenPoint;
        }

        internal static void TriggerTranslateAll(AutoTranslate[] ats) {
            ALLog.Debug("TriggerTranslateAll on {0}", ats == null ? 0 : ats.Length);
            // A null or empty array is a no-op.
            if (ats == null || ats.Length == 0)
                return;
            foreach (AutoTranslate at in ats) {
                at.TranslateTextComponent();
            }
        }

        /// <summary>
        /// Removes every listed whitespace character anywhere in the string, not only at the ends.
        /// </summary>
        static string TrimAllWithInplaceCharArray(string str)
        {
            var len = str.Length;
            var src = str.ToCharArray();
            int dstIdx = 0;

            for( int i = 0; i < len; i++ )
            {
                var ch = src[i];

                switch( ch )
                {
                    case '\u0020':
                    case '\u00A0':
                    case '\u1680':
                    case '\u2000':
                    case '\u2001':
                    case '\u2002':
                    case '\u2003':
                    case '\u2004':
                    case '\u2005':
                    case '\u2006':
                    case '\u2007':
                    case '\u2008':
                    case '\u2009':
                    case '\u200A':
                    case '\u202F':
                    case '\u205F':
                    case '\u3000':
                    case '\u2028':
                    case '\u2029':
                    case '\u0009':
                    case '\u000A':
                    case '\u000B':
                    case '\u000C':
                    case '\u000D':
                    case '\u0085':
                        break;

                    default:
                        // Writes back into the same buffer. dstIdx never passes i, so no unread
                        // character is overwritten.
                        src[dstIdx++] = ch;
                        break;
                }
            }
            return new string(src, 0, dstIdx);
        }



        private static System.Int64 lastEpochTime;

        static string GetUniqueName(GameObject go) {
            Transform tf = go.transform;
            string name = tf.name;
            while (tf.parent != null)
            {
                tf = tf.parent;
                name = tf.name + "." + name;
            }

            // Milliseconds since the Unix epoch are appended so two objects with the same path
            // still get different IDs.
            System.Int64 currentEpochTime = Convert.ToInt64( (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
            if (currentEpochTime <= lastEpochTime)
                currentEpochTime = lastEpochTime + 1;
            lastEpochTime = currentEpochTime;

            // Built from scene name, dotted hierarchy path and timestamp, e.g.
            // "Main.Canvas.Title.1700000000000" before whitespace is removed.
            string text =  SceneManager.GetActiveScene().name + "." + name + "." + currentEpochTime;

            text = TrimAllWithInplaceCharArray (text);
            return text;
        }

        /// <summary>
        /// Add AutoTranslate behavior to all UI Text components.
        /// </summary>
        public static void AddAutoTranslateToAll() {

                // FindObjectsOfTypeAll also returns inactive and asset objects; objects with these
                // hide flags are skipped.
                Text[] allObjects = UnityEngine.Resources.FindObjectsOfTypeAll<Text>();
                foreach (Text obj in allObjects) {
                    if (obj.hideFlags == HideFlags.NotEditable || 
                        obj.hideFlags == HideFlags.HideAndDontSave ||
                        obj.hideFlags == HideFlags.HideInHierarchy
                       )
                        continue;
                    var inputField = obj.gameObject.GetComponentInParent<InputField> ();

                    // An InputField's own text component is left out because its text is user
                    // input. Other Text objects under an InputField are still included.
                    if (inputField == null || !obj.Equals(inputField.textComponent) ) {
                        AddAutoTranslate (obj.gameObject);
                    }
                }


                // also try to add to textmesh
                TextMesh[] allTextMeshObjects = UnityEngine.Resources.FindObjectsOfTypeAll<TextMesh> ();

                foreach (TextMesh obj in allTextMeshObjects) {
                    if (obj.hideFlags == HideFlags.NotEditable || 
                        obj.hideFlags == HideFlags.HideAndDontSave ||
                        obj.hideFlags == HideFlags.HideInHierarchy
                       )
                        continue;
                    AddAutoTranslate (obj.gameObject);
                }
        }
        /// <summary>
        /// Remove AutoTranslate behavior from all UI Text components.
        /// </summary>
        public static void RemoveAutoTranslateFromAll() {

                AutoTranslate[] ats = UnityEngine.Resources.FindObjectsOfTypeAll<AutoTranslate>();
                foreach (AutoTranslate aTscript in ats) {
                    if (aTscript.hideFlags == HideFlags.NotEditable || 
                        aTscript.hideFlags == HideFlags.HideAndDontSave ||
                        aTscript.hideFlags == HideFlags.HideInHierarchy
                       )
                        continue;
                    // DestroyImmediate is used so the component is removed at once, including in
                    // editor contexts.
                    UnityEngine.Object.DestroyImmediate (aTscript);
                }
        }

        /// <summary>
        /// Add AutoTranslate component to the specified GameObject if one does not yet exist.
        /// </summary>
        /// <param name="go">The GameObject to switch.</param>
        public static void AddAutoTranslate(GameObject go) {
            // Never replaces an existing component, so an assigned Zallezo_ID is kept.
            if (go != null && go.GetComponent <AutoTranslate>() == null ) {
                AutoTranslate at = go.AddComponent<AutoTranslate> ();
                at.Zallezo_ID = GetUniqueName (go.gameObject);
            }
        }

        /// <summary>
        /// Validates the automatic translate add. Used for Unity Editor Menu entry.
        /// </summary>
        /// <returns><c>true</c>, if automatic translate add was validated, <c>false</c> otherwise.</returns>
        /// <param name="o">Object.</param>
        public static bool AddAutoTranslateValidation(UnityEngine.Object o) {
            if (o == null || !(o is GameObject))
                return false;
            GameObject go = o as GameObject;
            // if is text, dont worry
            Text text = go.GetComponent<Text> ();
            if (text != null) {
                var inputField = text.gameObject.GetComponentInParent<InputField> ();
                // False only when the Text is the InputField's text component.
                return !(inputField != null && text.Equals (inputField.textComponent));
            } else {
                return go.GetComponent<TextMesh> () != null;
            }

        }
    }

}
