/*
 * Keeps a projectile mesh in line with the player's projectile customization. On enable it
 * subscribes to customization updates and copies the player's current projectile. Later update
 * events that carry projectile assets reapply it, and disabling unsubscribes. Show and Hide toggle
 * the mesh object.
 */
using UnityEngine;
using Backend.Model;

public class CustomizedProjectile : MonoBehaviour
{
    #region Member variables
    public GameObject mesh;
    #endregion

    #region Monobehaviour methods
    private void OnEnable()
    {
        UIEvents.customizationUpdateEvent += OnCustomizationUpdate;
        // If GameManager.Player is missing, this only logs a warning, and the mesh keeps its
        // current look until an update event arrives.
        ApplyCustomizationFromCharacter(GameManager.Player);
    }

    private void OnDisable()
    {
        UIEvents.customizationUpdateEvent -= OnCustomizationUpdate;
    }
    #endregion

    #region Event listener
    private void OnCustomizationUpdate(CustomizationData data)
    {
        if(data is ProjectileCustomizationData)
        {
            ApplyCustomization(data as ProjectileCustomizationData);
        }
    }
    #endregion

    #region Public methods
    public void Show()
    {
        mesh.gameObject.SetActive(true);
    }

    public void Hide()
    {
        mesh.gameObject.SetActive(false);
    }

    public void ApplyCustomizationFromCharacter(MIMCharacterBase character)
    {
        if(!character)
        {
            Debug.LogWarning(name + " trying to apply customization from missing character");
            return;
        }

        ApplyCustomization(character.rig.customization.Projectile);
    }

    /// <summary>
    /// Only the mesh and materials on components that already exist are swapped. Unlike
    /// CharacterCustomization, nothing is added and no tint is applied, and a null asset or missing
    /// mesh does nothing.
    /// </summary>
    public void ApplyCustomization(ProjectileCustomizationData data)
    {
        if(!data || !mesh)
        {
            return;
        }
        
        // Add the projectile mesh
        MeshFilter filter = mesh.GetComponent<MeshFilter>();
        if(filter)
        {
            filter.sharedMesh = data.mesh;
        }
        
        // Add the projectile materials
        MeshRenderer renderer = mesh.GetComponent<MeshRenderer>();
        if(renderer)
        {
            renderer.materials = data.materials;
        }
    }
    #endregion
}
