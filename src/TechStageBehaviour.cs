/*
 * Runs a display scene that shows two models side by side for comparison, on one of three stages:
 * aircraft, mothership or turret. changeStatge chooses the active stage, and refreshModel replaces
 * both models. It loads them by path, strips their scripts, parents them under the matching left
 * and right anchors, moves them to the STAGE layer and either points the cameras at them or resets
 * the cameras. Update spins the aircraft and mothership anchors in opposite directions while
 * isShipRotate is set.
 */
using System;
using UnityEngine;


public class TechStageBehaviour : MonoBehaviour
{
    public GameObject[] effects;                        //飞行背后火花等特效
    public CameraLookAt camera_L;                       //左摄像机
    public CameraLookAt camera_R;                       //右摄像机
    public GameObject ShipStage;                        //飞机舞台
    public GameObject ColonizeStage;                      //母舰舞台

    public GameObject TurretStage;                         //炮塔舞台
    public Transform ShipLeftStage;                               //左舞台
    public Transform ShipRightStage;                              //右舞台

    public Transform TurretLeftStage;                              //炮塔左舞台
    public Transform TurretRightStage;                              //炮塔右舞台

    public Transform ColonizeLeftStage;                              //母舰左舞台
    public Transform ColonizeRightStage;                              //母舰右舞台

    private GameObject model_l;                         //左模型
    private GameObject model_r;                         //右模型

    public bool isShipRotate = true;
    public Vector3 rotationSpeed = Vector3.zero;
    #region 工具方法
    /// <summary>
    /// 设置尾翼特效
    /// </summary>
    /// <param name="isActive"></param>
    public void setFlyEffects(bool isActive)
    {
        // A null array is ignored, but a null element inside it would throw.
        if(effects != null)
        {
            foreach(var effect in effects)
            {
                effect.SetActive(isActive);
            }
        }
    }

    /// <summary>
    /// 重置左侧摄像机
    /// </summary>
    private void resetLeftCamera()
    {
        // Puts the left camera back at its parent's origin with no rotation.
        camera_L.transform.localPosition = Vector3.zero;
        camera_L.transform.localRotation = Quaternion.identity;
        camera_L.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// 重置右侧摄像机
    /// </summary>
    private void resetRightCamera()
    {
        // Puts the right camera at a fixed x offset from its parent.
        camera_R.transform.localPosition = new Vector3(-13000, 0, 0);
        camera_R.transform.localRotation = Quaternion.identity;
        camera_R.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// 转换舞台
    /// 1:飞机    2:母舰    3:炮塔  
    /// </summary>
    /// <param name="index"></param>
    public void changeStatge(int index)
    {
        // Each stage is shown only when index matches its number, so any other index hides all
        // three; unassigned stages are skipped.
        if(ShipStage != null)
        {
            ShipStage.SetActive(index == 1);
        }
        if(ColonizeStage != null)
        {
            ColonizeStage.SetActive(index == 2);
        }
        if(TurretStage != null)
        {
            TurretStage.SetActive(index == 3);
        }
    }

    /// <summary>
    /// 刷新舞台模型
    /// </summary>
    /// <param name="leftModelPath"></param>
    /// <param name="rightModelPath"></param>
    public void refreshModel(int classIndex, string leftModelPath, string rightModelPath)
    {
        // Destroy takes effect at the end of the frame, so the old models still exist while the
        // new ones load; any classIndex other than 1 to 3 only removes them.
        if (model_l != null)
        {
            UnityEngine.Object.Destroy(model_l);
        }
        if (model_r != null)
        {
            UnityEngine.Object.Destroy(model_r);
        }

        if (classIndex == 1)           //战机英雄
        {
            //左模型
            model_l = ResourcesLoader.loadInstance(leftModelPath);
            if (model_l != null)
            {
                var ms = model_l.GetComponentsInChildren<MonoBehaviour>();
                foreach (var m in ms)
                {
                    // Every script except ShipBehaviour is removed so the display copy keeps only
                    // that behaviour.
                    if (m is ShipBehaviour) continue;
                    GameObject.Destroy(m);
                }

                model_l.transform.parent = ShipLeftStage;
                model_l.transform.localPosition = UnityEngine.Vector3.zero;
                model_l.transform.localRotation = UnityEngine.Quaternion.identity;
                model_l.transform.localScale = UnityEngine.Vector3.one;
                model_l.hideFlags = HideFlags.None;
                ToolKit.ChangeLayers(model_l, LayerMask.NameToLayer("STAGE"));

                camera_L.openSmooth = true;
                // The camera distance is twice the mesh bounds diagonal times scale x, which was
                // just set to 1: a 3×4×0 bounds gives 2 × 5 = 10. The root object needs a
                // MeshFilter.
                camera_L.IdealDistance = 2.0f * model_l.GetComponent<MeshFilter>().sharedMesh.bounds.size.magnitude * model_l.transform.localScale.x;
                camera_L.Target = model_l.transform;
            }
            else
            {
                UnityEngine.Debug.LogError("leftModelPath not loaded:" + leftModelPath);
            }

            //右模型
            model_r = ResourcesLoader.loadInstance(rightModelPath);
            if (model_r != null)
            {
                var ms = model_r.GetComponentsInChildren<MonoBehaviour>();
                foreach (var m in ms)
                {
                    if (m is ShipBehaviour) continue;
                    GameObject.Destroy(m);
                }

                model_r.transform.parent = ShipRightStage;
                model_r.transform.localPosition = UnityEngine.Vector3.zero;
                model_r.transform.localRotation = UnityEngine.Quaternion.identity;
                model_r.transform.localScale = UnityEngine.Vector3.one;
                model_r.hideFlags = HideFlags.None;
                ToolKit.ChangeLayers(model_r, LayerMask.NameToLayer("STAGE"));

                camera_R.openSmooth = true;
                // The right camera copies the left distance so both models are framed alike; if
                // the left model failed to load, the previous distance is reused.
                camera_R.IdealDistance = camera_L.IdealDistance;
                camera_R.Target = model_r.transform;
            }
            else
            {
                UnityEngine.Debug.LogError("rightModelPath not loaded:" + rightModelPath);
            }
        }
        else if (classIndex == 3)       //炮塔
        {
            model_l = ResourcesLoader.loadInstance(leftModelPath);
            if (model_l != null)
            {
                var ms = model_l.GetComponentsInChildren<MonoBehaviour>();
                foreach (var m in ms)
                {
                    // Turret copies lose all their scripts, and the cameras are reset rather than
                    // told to follow them.
                    GameObject.Destroy(m);
                }

                model_l.transform.parent = TurretLeftStage;
                model_l.transform.localPosition = UnityEngine.Vector3.zero;
                model_l.transform.localRotation = UnityEngine.Quaternion.identity;
                model_l.transform.localScale = UnityEngine.Vector3.one;
                model_l.hideFlags = HideFlags.None;
                ToolKit.ChangeLayers(model_l, LayerMask.NameToLayer("STAGE"));

                resetLeftCamera();
            }
            else
            {
                UnityEngine.Debug.LogError("leftModelPath not loaded:" + leftModelPath);
            }

            //右模型
            model_r = ResourcesLoader.loadInstance(rightModelPath);
            if (model_r != null)
            {
                var ms = model_r.GetComponentsInChildren<MonoBehaviour>();
                foreach (var m in ms)
                {
                    GameObject.Destroy(m);
                }

                model_r.transform.parent = TurretRightStage;
                model_r.transform.localPosition = UnityEngine.Vector3.zero;
                model_r.transform.localRotation = UnityEngine.Quaternion.identity;
                model_r.transform.localScale = UnityEngine.Vector3.one;
                model_r.hideFlags = HideFlags.None;
                ToolKit.ChangeLayers(model_r, LayerMask.NameToLayer("STAGE"));

                resetRightCamera();
            }
            else
            {
                UnityEngine.Debug.LogError("rightModelPath not loaded:" + rightModelPath);
            }
        }
        else if (classIndex == 2)
        {
            //左模型
            model_l = ResourcesLoader.loadInstance(leftModelPath);
            if (model_l != null)
            {
                var ship=model_l.GetComponent<ColonizeShipBehaviour>();
                // Both sides take the skin of the globally selected mothership, applied before the
                // scripts are stripped; a missing skin only logs the sid.
                var skin = SampleFactory.colonizeSkinSample.getInstance(Evolve_Model.selectColonize.colonize.skinSid) as ColonizeSkin;
                if(skin!=null)
                {
                    ship.refreshSkin(skin);
                }else{
                    Debug.Log("Skin Erro:" + Evolve_Model.selectColonize.colonize.skinSid);
                }

                var ms = model_l.GetComponentsInChildren<MonoBehaviour>();
                foreach (var m in ms)
                {
                    if (m is ColonizeShipBehaviour) continue;
                    GameObject.Destroy(m);
                }

                model_l.transform.parent = ColonizeLeftStage;
                model_l.transform.localPosition = UnityEngine.Vector3.zero;
                model_l.transform.localRotation = UnityEngine.Quaternion.identity;
                model_l.transform.localScale = UnityEngine.Vector3.one;
                model_l.hideFlags = HideFlags.None;
                ToolKit.ChangeLayers(model_l, LayerMask.NameToLayer("STAGE"));

                camera_L.openSmooth = true;
                // Unlike the aircraft case, the distance here is the bounds diagonal alone, with
                // no factor of 2.
                camera_L.IdealDistance = model_l.GetComponent<MeshFilter>().sharedMesh.bounds.size.magnitude * model_l.transform.localScale.x;
                camera_L.Target = model_l.transform;
            }
            else
            {
                UnityEngine.Debug.LogError("leftModelPath not loaded:" + leftModelPath);
            }

            //右模型
            model_r = ResourcesLoader.loadInstance(rightModelPath);
            if (model_r != null)
            {
                var ship=model_r.GetComponent<ColonizeShipBehaviour>();
                var skin = SampleFactory.colonizeSkinSample.getInstance(Evolve_Model.selectColonize.colonize.skinSid) as ColonizeSkin;
                if (skin != null)
                {
                    ship.refreshSkin(skin);
                }
                else
                {
                    Debug.Log("Skin Erro:" + Evolve_Model.selectColonize.colonize.skinSid);
                }

                var ms = model_r.GetComponentsInChildren<MonoBehaviour>();
                foreach (var m in ms)
                {
                    if (m is ColonizeShipBehaviour) continue;
                    GameObject.Destroy(m);
                }

                model_r.transform.parent = ColonizeRightStage;
                model_r.transform.localPosition = UnityEngine.Vector3.zero;
                model_r.transform.localRotation = UnityEngine.Quaternion.identity;
                model_r.transform.localScale = UnityEngine.Vector3.one;
                model_r.hideFlags = HideFlags.None;
                ToolKit.ChangeLayers(model_r, LayerMask.NameToLayer("STAGE"));

                camera_R.openSmooth = true;
                camera_R.IdealDistance = camera_L.IdealDistance;
                camera_R.Target = model_r.transform;
            }
            else
            {
                UnityEngine.Debug.LogError("rightModelPath not loaded:" + rightModelPath);
            }
        }
    }
    #endregion
    
    private void Start()
    {

    }

    private void Update()
    {
        // rotationSpeed is Euler degrees per second, scaled by frame time; right anchors turn the
        // opposite way, and the turret anchors are not rotated.
        if (isShipRotate)
        {
            if (ShipLeftStage != null) ShipLeftStage.Rotate(rotationSpeed * Time.deltaTime);
            if (ShipRightStage != null) ShipRightStage.Rotate(-rotationSpeed * Time.deltaTime);
            if (ColonizeLeftStage != null) ColonizeLeftStage.Rotate(rotationSpeed * Time.deltaTime);
            if (ColonizeRightStage != null) ColonizeRightStage.Rotate(-rotationSpeed * Time.deltaTime);
        }
    }
}
