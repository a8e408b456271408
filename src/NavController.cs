/*
 * On Start, instantiates the game nav prefab under _panelHolder and keeps the local scale,
 * rotation and position the prefab had.
 */
using UnityEngine;

public class NavController : MonoBehaviour
{
    public Transform _panelHolder;
    public GameObject _gameNavPrefab;

    // Use this for initialization
    void Start()
    {
        AddPrefab(_gameNavPrefab);
    }
    
    // Update is called once per frame
    void Update()
    {
    }

    private void AddPrefab(GameObject prefab)
    {
        GameObject go = Instantiate(prefab) as GameObject;

        Vector3 scale = go.transform.localScale;
        Vector3 pos = go.transform.localPosition;
        Quaternion rot = go.transform.localRotation;

        // Setting parent keeps world values, so the saved local values are written back
        // afterwards.
        go.transform.parent = _panelHolder;
        go.transform.localScale = scale;
        go.transform.localRotation = rot;
        go.transform.localPosition = pos;
    }
}
