// Stand-in for Photon networking's Photon.MonoBehaviour: the base class of networked scripts; here a
// plain engine MonoBehaviour.
namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
	}
}
