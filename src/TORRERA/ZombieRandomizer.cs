/*
 * Gives each zombie a random look when it wakes, in the editor as well as in play. It applies a
 * random yaw to baseZombie, mirrors this object's x scale half of the time, and sets a random
 * material and mesh from the lists on baseMesh. Any exception is caught and only logged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORRERA
{
    /// <summary>
    /// Randomizes the mesh and the material of the zombies.
    /// </summary>
    [ExecuteInEditMode]
    public class ZombieRandomizer : MonoBehaviour
    {
        public GameObject baseZombie;
        public GameObject baseMesh;

        public List<Material> materialList = new List<Material>();
        public List<Mesh> meshList = new List<Mesh>();

        private void Awake()
        {
            try
            {
                if (baseZombie) baseZombie.gameObject.transform.Rotate(Random.Range(0, 360) * Vector3.up);

                if (baseMesh)
                {
                    //mirror method
                    if (Random.Range(0, 100) < 50)
                    {
                        Vector3 scale = transform.localScale;
                        scale.x *= -1;
                        transform.localScale = scale;
                    }

                    //Material 
                    int idx = Random.Range(0, materialList.Count);
                    // Random.Range with ints excludes the maximum, so idx is already 0 to Count-1.
                    // With an empty list it is 0, the clamp gives -1, and the indexing throws into
                    // the catch below.
                    if (idx > materialList.Count - 1) idx = materialList.Count - 1;
                    baseMesh.GetComponent<Renderer>().material = materialList[idx];

                    //Mesh 
                    idx = Random.Range(0, meshList.Count);
                    if (idx > meshList.Count - 1) idx = meshList.Count - 1;
                    baseMesh.GetComponent<SkinnedMeshRenderer>().sharedMesh = meshList[idx];
                }

            }
            catch
            {
                print("Error detected");
            }
        }

    }
}
