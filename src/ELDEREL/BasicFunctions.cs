using UnityEngine;

namespace ELDEREL
{
    public static class BasicFunctions
    {
        /// <summary>
        /// Returns the GameObject with that name, creating an empty one when none is found.
        /// </summary>
        public static GameObject CreateContainerIfNotExists(string name)
        {
            GameObject container = GameObject.Find(name);
            if (container == null)
            {
                container = new GameObject(name);
            }
            return container;
        }
    }
}
