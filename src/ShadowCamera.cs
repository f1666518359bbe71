using UnityEngine;

public class ShadowCamera : MonoBehaviour {
	public Material shareMaterial;
	public Camera mainCamera;
	public Camera shadowCamera;
	private Light l;
	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () {
		// Pushed every frame so the shared material keeps up with the main camera's view and
		// projection and with the shadow camera's current target texture.
		shareMaterial.SetTexture ("_ShadowTex",shadowCamera.targetTexture);
		shareMaterial.SetMatrix ("viewMatrix",mainCamera.worldToCameraMatrix);
		shareMaterial.SetMatrix ("projMatrix",mainCamera.projectionMatrix);
	}
	
}
