/*
 * Fills this object with repetition copies of prefabBg, laid out as its children.
 */
using UnityEngine;

public class BackgroundDead : MonoBehaviour
{
    [SerializeField] private GameObject prefabBg;
    [SerializeField] private float repetition;
    [SerializeField] private float delta;

    private void Start()
    {
        for (int i = 0; i < repetition; i++)
        {
            var go = Instantiate(prefabBg, transform);
            // Copies run rightward from local (-2.2, -2.2), delta apart.
            go.transform.localPosition = new Vector3(-2.2f + i * delta, -2.2f, 0);
        }
    }
}
