using System;
using UnityEngine;

namespace Assets.BrateVex.Scripts.GUI
{
    // <summary>
    // GUILogger is a specialized logger to be used in GUIControllers.
    // </summary>
    public class GUILogger
    {
        // <summary>
        // Store the guiControllerType.
        // </summary>
        private Type _guiControllerType;
    
        // <summary>
        // GUILogger constructor.
        // </summary>
        public GUILogger(Type guiControllerType)
        {
            // Every message gets the prefix "[TypeName] ", for example "[MyController] hello".
            _guiControllerType = guiControllerType;
        }

        // <summary>
        // Calls Log method from Unity Debug (GUI).
        // </summary>
        public void Log(object message, UnityEngine.Object context = null)
        { 
            // Unity's Object bool test treats a destroyed object like null, so such a context is
            // left out.
            if(!context)
            {
                Debug.Log(string.Format("[{0}] {1}", _guiControllerType, message));
            }
            else
            {
                Debug.Log(string.Format("[{0}] {1}", _guiControllerType, message), context);
            }
        }

        // <summary>
        // Calls LogWarning from Unity Debug (GUI).
        // </summary>
        public void LogWarning(object message, UnityEngine.Object context = null)
        {
            if(!context)
            {
                Debug.LogWarning(string.Format("[{0}] {1}", _guiControllerType, message));
            }
            else
            {
                Debug.LogWarning(string.Format("[{0}] {1}", _guiControllerType, message), context);
            }
        }

        // <summary>
        // Calls LogError from Unity Debug (GUI).
        // </summary>
        public void LogError(object message, UnityEngine.Object context = null)
        {
            if(!context)
            {
                Debug.LogError(string.Format("[{0}] {1}", _guiControllerType, message));
            }
            else
            {
                Debug.LogError(string.Format("[{0}] {1}", _guiControllerType, message), context);
            }
        }

        // <summary>
        // Calls LogException from Unity Debug (GUI).
        // </summary>
        public void LogException(object message, UnityEngine.Object context = null)
        {
            if(!context)
            {
                // The text is wrapped in a new, unthrown Exception so LogException can accept it.
                Debug.LogException(new Exception(string.Format("[{0}] {1}", _guiControllerType, message)));
            }
            else
            {
                Debug.LogException(new Exception(string.Format("[{0}] {1}", _guiControllerType, message)), context);
            }
        }

        // <summary>
        // Calls LogException from Unity Debug (GUI).
        // </summary>
        public void LogException(System.Exception exception, UnityEngine.Object context = null)
        {
            if(!context)
            {
                Debug.LogException(exception);
            }
            else
            {
                Debug.LogException(exception, context);
            }
        }
    }
}
