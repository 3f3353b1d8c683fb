/*
 * Keeps one fog-of-war revealer per world position on top of FOWSystem. InitFOWParam sets the grid
 * size and world. BootFow and ShutdowFow switch both this manager and FOWSystem on and off.
 * RevealGrid and HideGrid add or remove a revealer only while the manager is active. The
 * dictionary is the only record of revealed positions, so a revealer is removed only by a HideGrid
 * call with the same position.
 */
using System.Collections.Generic;
using UnityEngine;

public class FowManager
{
    private static FowManager _instance;

    public static FowManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FowManager();
            }
            return _instance;
        }
    }

    private float _revealRadius;

    /// <summary>
    /// Zero means unset, so the first read of this property or of semiReveal takes gridLength and
    /// caches it. With the default gridLength of 2, both the inner and outer radius become 2, and a
    /// later change to gridLength no longer applies.
    /// </summary>
    private float revealRadius
    {
        get
        {
            if (_revealRadius == 0)
            {
                _revealRadius = gridLength;
            }
            return _revealRadius;
        }
    }

    private float _semiReveal;

    private float semiReveal
    {
        get
        {
            if (_semiReveal == 0)
            {
                _semiReveal = gridLength;
            }
            return _semiReveal;
        }
    }

    private bool _isActive = false;

    public bool IsActive
    {
        get { return _isActive; }
    }

    public float gridLength = 2;

    public void BootFow()
    {
        _isActive = true;
        FOWSystem.Instance.StartFOW();
    }

    public void InitFOWParam(float _gridLength, float _worldSize, Vector3 _pos)
    {
        gridLength = _gridLength;
        // The world size is truncated to an int, so 99.7 becomes 99.
        FOWSystem.Instance.InitFOW((int)_worldSize, _pos);
    }

    public void ShutdowFow()
    {
        _isActive = false;
        FOWSystem.Instance.ShutDownFOW();
    }

    public void RefreshFow()
    {
        if (!_isActive)
        {
            return;
        }
    }

    private Dictionary<Vector3, FOWSystem.Revealer> revealerDic = new Dictionary<Vector3, FOWSystem.Revealer>(); 
    public void RevealGrid(Vector3 pos)
    {
        if (!_isActive)
        {
            return;
        }
        // Keys match only on exactly equal positions, so calling again for the same cell adds no
        // second revealer.
        if (revealerDic.ContainsKey(pos))
        {
            return;
        }

        FOWSystem.Revealer r = FOWSystem.CreateRevealer();
        revealerDic.Add(pos, r);
        r.pos = pos;
        r.inner = this.revealRadius;
        r.outer = this.semiReveal;
        r.los = FOWSystem.LOSChecks.None;
        r.isActive = true;
        FOWSystem.AddRevealer(r);
    }

    public void HideGrid(Vector3 pos)
    {
        if (!_isActive)
        {
            return;
        }
        if (!revealerDic.ContainsKey(pos))
        {
            return;
        }
        if (revealerDic[pos] == null)
        {
            revealerDic.Remove(pos);
            return;
        }
        FOWSystem.DeleteRevealer(revealerDic[pos]);
        revealerDic.Remove(pos);
    }
}
