using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using Debug = UnityEngine.Debug;

namespace Interstellar.Console
{
    /// <summary>
    /// Provides selection data for gameobjects.
    /// </summary>
    public class SelectionProvider : MonoBehaviour
    {
        /// <summary>
        /// Camera in use in-game, used for pointer detection and selection.
        /// </summary>
        [SerializeField] private Camera playerCamera;

        /// <summary>
        /// Defines the method through which we detect the pointer in the game world.
        /// </summary>
        [SerializeField] private ProviderMode selectionMode = ProviderMode.MousePointer;

        /// <summary>
        /// BothEngines is the default, so both 3D and 2D hits are gathered unless this is changed.
        /// </summary>
        [SerializeField] private SelectionMethod physicsEngineToUse = SelectionMethod.BothEngines;
        
        /// <summary>
        /// Whether we use engine-specific methods or the Transform table to find gameobject positions.
        /// </summary>
        public SelectionMethod PhysicsEngineToUse
        {
            get => physicsEngineToUse;
            set => physicsEngineToUse = value;
        }
        
        /// <summary>
        /// How far in units from the detection point a gameobject's position may be to count as a hit in Transform mode.
        /// </summary>
        [HideInInspector] public float TransformCheckRange = 10f;
        
        /// <summary>
        /// How far in units until the raycast detection stops.
        /// </summary>
        [HideInInspector] public float RayRange = 10f;
        
        [HideInInspector] public GameObject PlayerObject;

        /// <summary>
        /// Defines the method through which we detect the pointer in the game world.
        /// </summary>
        public ProviderMode SelectionMode
        {
            get => selectionMode;
            set => selectionMode = value;
        }

        /// <summary>
        /// Defines what physics engine is used for selection.
        /// </summary>
        /// <param name="input"></param>
        public void SelectionEngine(string input)
        {
            // Unrecognised strings leave the current engine unchanged. The match is
            // case-sensitive, and BothEngines cannot be chosen from here.
            switch (input)
            {
                case "2d":
                    physicsEngineToUse = SelectionMethod.Physics2D;
                    break;
                
                case "3d":
                    physicsEngineToUse = SelectionMethod.Physics3D;
                    break;
                
                case "transform":
                    physicsEngineToUse = SelectionMethod.Transform;
                    break;
            }
        }
        
        /// <summary>
        /// Chooses the detection mode from a console argument. Unrecognised or differently cased
        /// strings leave the mode unchanged.
        /// </summary>
        public void SelectProvider(string input)
        {
            switch (input)
            {
                case "2d":
                    selectionMode = ProviderMode.Looking2D;
                    break;
                
                case "3d":
                    selectionMode = ProviderMode.Looking3D;
                    break;
                
                case "mouse":
                    selectionMode = ProviderMode.MousePointer;
                    break;
                
                case "custom":
                    selectionMode = ProviderMode.Custom;
                    break;
            }
        }

        /// <summary>
        /// Retrieve the first result of <see cref="GetAllSelectionData"/>.
        /// </summary>
        /// <returns></returns>
        public SelectionData GetSelectionData()
        {
            SelectionData identifiedGameobject = null;
            
            switch (selectionMode)
            {
                case ProviderMode.MousePointer:
                    // An empty array means nothing was hit. The second call below repeats the
                    // whole raycast rather than reusing arr, and it can see a different result if
                    // the scene moved in between.
                    SelectionData[] arr = GetMousePointerData(true);
                    if (arr.Length != 0)
                        identifiedGameobject = GetMousePointerData(true)[0];
                    
                    break;
                
                // The looking modes fill in nothing, so the result is null.
                case ProviderMode.Looking2D:
                    
                    break;
                
                case ProviderMode.Looking3D:
                    
                    break;
                
                case ProviderMode.Custom:
                    // Custom data may be null until CustomProvision is called, so both null and
                    // empty give a null result.
                    if (customData != null && customData.Length != 0)
                        identifiedGameobject = customData[0];
                    break;
            }
                    
            return identifiedGameobject;
        }
        
        /// <summary>
        /// Get the results of the detection based upon the set <see cref="SelectionProvider.selectionMode"/>.
        /// Each selectionmode provides GameObjects detected and their positions in the respective forms, i.e mousepointer provides the worldspace mousepointer location.
        /// </summary>
        /// <returns></returns>
        public SelectionData[] GetAllSelectionData()
        {
            // This stays null for the looking modes, and for Custom before any data is supplied.
            // Callers must check for null and not just for an empty array.
            SelectionData[] arr = null;

            switch (selectionMode)
            {
                case ProviderMode.MousePointer:
                    arr = GetMousePointerData(false);
                    break;
                
                case ProviderMode.Looking2D:
                    
                    break;
                
                case ProviderMode.Looking3D:
                    
                    break;
                
                case ProviderMode.Custom:
                    // The caller's array is returned as it is, so changes made through either
                    // reference are seen by the other.
                    arr = customData;
                    break;
            }
            
            return arr;
        }

        /// <summary>
        /// Use the detection method to find and return any gameobjects the mouse pointer is pointing at.
        /// </summary>
        /// <param name="singleResult">If true, we only return the first result. This is important for mousepointer mode, since we only want the first object the mouse is pointing at, ignoring what might be behind it.</param>
        /// <returns></returns>
        public SelectionData[] GetMousePointerData(bool singleResult)
        {
            Vector3 worldPos;
            
            //Grab the mouse-pointer position on screen, we will translate this into world coordinates.
            Vector3 mousePos = Mouse.current.position.ReadValue();
            // Setting z to minus the camera's z makes ScreenToWorldPoint land on the z = 0 plane
            // when the camera looks along +z. For example, a camera at z = -10 gives a depth of
            // 10.
            mousePos.z = -playerCamera.transform.position.z;
            Vector3 screenPos = mousePos;

            //2d-mouse and 3d-mouse have a slight disconnect here. screenToWorldPoint does not give us an accurate 2d world coordinate for raycasting.
            worldPos = playerCamera.ScreenToWorldPoint(mousePos);
            
            List<GameObject> hitGameObjects = new List<GameObject>();

            //Perform the raycast according to the selected method.
            if (PhysicsEngineToUse == SelectionMethod.Physics3D)
            {
                PhysicsRaycast(worldPos, screenPos, singleResult, hitGameObjects);
            }
            else if (PhysicsEngineToUse == SelectionMethod.Physics2D)
            {
                Physics2DRaycast(worldPos, screenPos, singleResult, hitGameObjects);
            }
            else if (PhysicsEngineToUse == SelectionMethod.BothEngines)
            {
                // Both engines add to the same list, so with singleResult this can still return up
                // to two objects, the 3D hit first and then the 2D hit.
                PhysicsRaycast(worldPos, screenPos, singleResult, hitGameObjects);
                Physics2DRaycast(worldPos, screenPos, singleResult, hitGameObjects);
            }
            else
            {
                TransformRaycast(worldPos, screenPos, singleResult, hitGameObjects);
            }
            
            //Transform the object list into SelectionData for providing positional information.
            SelectionData[] selectionData = new SelectionData[hitGameObjects.Count];
            for (int i = 0; i < hitGameObjects.Count; i++)
            {
                // Every entry gets the same pointer world position, not the object's own position
                // or the hit point.
                selectionData[i] = new SelectionData(hitGameObjects[i], worldPos);
            }
            
            return selectionData;
        }

        /// <summary>
        /// worldPos is not used here. The ray is built from the screen position through the camera.
        /// </summary>
        public void PhysicsRaycast(Vector3 worldPos, Vector2 screenPos, bool singleResult, List<GameObject> hitGameObject)
        {
            RaycastHit[] rayhit;
            
            //we use a 2d vector because we are discussing 2d screen positions, even if this is used for 3d physics raycasting.
            Ray ray = playerCamera.ScreenPointToRay(screenPos);
            
            //Result size of 0 really bodes no issues within the loop, but its a thing to be aware of.
            if (singleResult)
            {
                //Detect point of collision closest to the camera.
                Physics.Raycast(ray, out RaycastHit singleHit, RayRange);

                // Raycast leaves a default hit with a null collider when nothing is struck, so
                // that case becomes an empty array and the loop never reads a missing collider.
                rayhit = singleHit.collider == null ? Array.Empty<RaycastHit>() : new []{singleHit};
            }
            else
            {
                //Detect all points of collision.
                rayhit = Physics.RaycastAll(ray, RayRange);
            }
            

            for (int i = 0; i < rayhit.Length; i++)
            {
                hitGameObject.Add(rayhit[i].collider.gameObject);
            }
        }

        /// <summary>
        /// screenPos is not used here. The 2D test uses only the world position.
        /// </summary>
        public void Physics2DRaycast(Vector3 worldPos, Vector2 screenPos, bool singleResult, List<GameObject> hitGameObject)
        {
            RaycastHit2D[] rayhit;

            
            //Result size of 0 really bodes no issues within the loop, but its a thing to be aware of.
            if (singleResult)
            {
                //Detect point of collision closest to the camera.
                RaycastHit2D singleHit = Physics2D.Raycast(worldPos, Vector2.zero);

                rayhit = singleHit.collider == null ? Array.Empty<RaycastHit2D>() : new []{singleHit};
            }
            else
            {
                //Detect all points of collision.
                rayhit = Physics2D.RaycastAll(worldPos, Vector2.zero);
            }
            

            for (int i = 0; i < rayhit.Length; i++)
            {
                hitGameObject.Add(rayhit[i].collider.gameObject);
            }
        }

        /// <summary>
        /// When <see cref="PhysicsEngineToUse"/> is equal to Transform, this method is triggered to perform detection.
        /// </summary>
        /// <param name="worldPos">The world-coordinate position corresponding with the detection point.</param>
        /// <param name="screenPos">The screenspace coordinate position corresponding with the detection point.</param>
        /// <param name="singleResult"></param>
        /// <param name="hitGameObject"></param>
        public void TransformRaycast(Vector3 worldPos, Vector2 screenPos, bool singleResult, List<GameObject> hitGameObject)
        {
            // This scans every active GameObject in the scene on each call, so the cost grows with
            // scene size.
            GameObject[] gameObjects = FindObjectsByType<GameObject>(FindObjectsSortMode.None);
            
            if (singleResult)
            {
                //we do this odd process because sometimes we have two gameobjects at the same position.
                int selectedGameobject = -1;
                // The strict less-than keeps the first object found when two share the same
                // distance. FindObjectsSortMode.None gives no fixed order, so which one wins can
                // vary.
                float selectedDistance = float.MaxValue;
                for (int i = 0; i < gameObjects.Length; i++)
                {
                    float distance = Vector3.Distance(gameObjects[i].transform.position, worldPos);
                    
                    // The range check is strict, so an object exactly TransformCheckRange away is
                    // left out.
                    if ( distance < TransformCheckRange)
                    {
                        if (distance < selectedDistance)
                        {
                            selectedGameobject = i;
                            selectedDistance = distance;
                        }
                    }
                }

                // -1 stays only when nothing fell inside the range, and then nothing is added.
                if (selectedGameobject != -1)
                {
                    hitGameObject.Add(gameObjects[selectedGameobject]);
                }
            }
            else
            {
                // Objects are added in the order they were found, not sorted by distance.
                for (int i = 0; i < gameObjects.Length; i++)
                {
                    if (Vector3.Distance(gameObjects[i].transform.position, worldPos) < TransformCheckRange)
                    {
                        hitGameObject.Add(gameObjects[i]);
                    }
                }
            }
        }
        
        private SelectionData[] customData;

        /// <summary>
        /// Provides customized selection data for use when the selectionmode is equal to <see cref="ProviderMode.Custom"/>.
        /// </summary>
        /// <param name="data"></param>
        public void CustomProvision(SelectionData[] data)
        {
            // A null argument is accepted and clears the custom selection.
            customData = data;
        }

    }

    public enum ProviderMode
    {
        MousePointer,
        Looking2D,
        Looking3D,
        Custom,
    }

    public enum SelectionMethod
    {
        Physics3D,
        Physics2D,
        Transform,
        BothEngines,
    }

    /// <summary>
    /// Pairs a selected object with a position. In mouse mode this is the pointer's world position,
    /// shared by every hit.
    /// </summary>
    public class SelectionData
    {
        public GameObject SelectedGameobject { get; }
        public Vector3 SelectedPosition { get; }

        public SelectionData(GameObject selectedGameobject, Vector3 selectedPosition)
        {
            SelectedGameobject = selectedGameobject;
            SelectedPosition = selectedPosition;
        }
    }
}
