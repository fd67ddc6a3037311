using UnityEngine;

public class GameObjectUrlImageLoad : MonoBehaviour
{
	public MyLoader.E_UPLOAD_IMAGE	m_UpLoadImageType;

	public string m_DownUrl	= string.Empty;
	public string m_UpUrl 	= string.Empty;
	public string m_FileName	= string.Empty;

	// Use this for initialization
	void Start ()
	{
		MyLoader myLoader = MyLoader.Instance;

        myLoader.UrlImageLoad(this.gameObject, m_DownUrl);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
