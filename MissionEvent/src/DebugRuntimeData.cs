/*
 * Declares an empty singleton component; any behavior it has comes from its Singleton base class.
 */
using UnityEngine;

public class DebugRuntimeData : Singleton<DebugRuntimeData> {

    #region MonoBehaviour Callbacks
    #endregion MonoBehaviour Callbacks

    #region Public Methods
    #endregion Public Methods

    #region Private Methods
    #endregion Private Methods

}
