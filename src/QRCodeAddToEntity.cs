/*
 * At start, removes any registered QRCode entity, registers this object's EntityItem and hides it.
 */
using VallezaFramework;
using UnityEngine;

public class QRCodeAddToEntity : MonoBehaviour
{
    private void Start()
    {
        EntityFrameComponent.Instance.RemoveEntity("QRCode");
        GetComponent<EntityItem>().AddToEntityList();
        EntityFrameComponent.Instance.DisplayEntity(false, "QRCode");
    }

    void OnDestroy()
    {
        Debug.Log("被摧毁了");
    }
}
