/*
 * Tracks which ally and enemy characters stand inside one cell of the field, using trigger entry
 * to move a character from its previous area into this one. CacheLevels precomputes, through
 * FieldManager.GetAdjacent, the ring of areas at each distance from this cell. GetCharacters then
 * gathers allies or enemies from a whole ring out of _cachedLevels without walking the grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class FieldArea : MonoBehaviour
{
    /// <summary>
    /// Grid coordinates in the FieldManager grid; GetAdjacent truncates them to ints.
    /// </summary>
    [SerializeField]
    Vector2 _id;
    [SerializeField]
    FieldManager _manager;

    BoxCollider _collider;

    List<Character> _allies = new List<Character>();
    List<Character> _enemies = new List<Character>();

    /// <summary>
    /// Entry i holds the areas exactly i + 1 cells away, measured by the larger of the x and y
    /// offsets.
    /// </summary>
    [SerializeField]
    AreaGroup[] _cachedLevels;

    [System.Serializable]
    public class AreaGroup
    {
        [SerializeField]
        FieldArea[] _links;
        public FieldArea[] Links { get { return _links; } set { _links = value; } }
    }

    public AreaGroup[] CachedLevels { get { return _cachedLevels; } }
    public Vector2 Id { get { return _id; } set { _id = value; } }
    public FieldManager FieldManager { get { return _manager; } set { _manager = value; } }

    public List<Character> Allies { get { return _allies; } }
    public List<Character> Enemies { get { return _enemies; } }

    void OnTriggerEnter(Collider collider)
    {
        // The tag picks which list is used. The previous area is cleared first, so the character
        // is moved rather than listed in both areas.
        Character character = Manager.Instance.GetCharacter(collider);
        if (collider.CompareTag(Manager.Instance.GameSetup.AllyTag))
        {
            if (character.Area)
            {
                character.Area.RemoveCharacter(character, false);
            }
            AddCharacter(character, false);
            character.Area = this;
        }
        else if(collider.CompareTag(Manager.Instance.GameSetup.EnemyTag))
        {
            if (character.Area)
            {
                character.Area.RemoveCharacter(character, true);
            }
            AddCharacter(character, true);
            character.Area = this;
        }
    }

    /// <summary>
    /// Skips duplicates, so re-entering the same trigger leaves a single entry.
    /// </summary>
    public void AddCharacter(Character character, bool enemy)
    {
        if (enemy)
        {
            if (!Enemies.Contains(character))
            {
                Enemies.Add(character);
            }
        }
        else
        {
            if (!Allies.Contains(character))
            {
                Allies.Add(character);
            }
        }
    }
    public void RemoveCharacter(Character character, bool enemy)
    {
        if (enemy)
        {
            if (Enemies.Contains(character))
            {
                Enemies.Remove(character);
            }
        }
        else
        {
            if (Allies.Contains(character))
            {
                Allies.Remove(character);
            }
        }
    }

    public FieldArea[] GetAdjacent(int level = 1, bool strict = false)
    {
        return _manager.GetAdjacent((int)_id.x, (int)_id.y, level, strict);
    }

    public List<Character> GetCharacters(bool enemies, int level = 1, bool strict = false)
    {
        List<Character> characters = new List<Character>();
        if(level == 0)
        {
            if (enemies)
            {
                // Level 0 returns this area's own list rather than a copy, so any change the
                // caller makes alters the area.
                characters = Enemies;
            }
            else
            {
                characters = Allies;
            }
        }
        else
        {
            // level is expected to be 0 or more; any level past the last cached ring yields an
            // empty list.
            if(level > _cachedLevels.Length)
            {
                return characters;
            }
            // Ring members are concatenated into the new list created above.
            foreach (FieldArea area in _cachedLevels[level - 1].Links)
            {
                if (enemies)
                {
                    characters.AddRange(area.Enemies);
                }
                else
                {
                    characters.AddRange(area.Allies);
                }
            }
        }
        return characters;
    }

    public void CacheLevels()
    {
        // Scans rings 1 to 100 and keeps only the non-empty ones. On a rectangular grid the
        // non-empty rings run contiguously from 1, so index level - 1 matches the distance. For
        // example, on a 5 by 5 grid the corner (0,0) gets rings of 3, 5, 7 and 9 areas.
        int loopLimit = 100;
        int level = 0;
        List<AreaGroup> links = new List<AreaGroup>();
        while(loopLimit > 0)
        {
            loopLimit--;
            level++;
            FieldArea[] adjacent = GetAdjacent(level, true);
            if (adjacent.Length > 0)
            {
                AreaGroup group = new AreaGroup();
                group.Links = adjacent;
                links.Add(group);
            }
        }
        _cachedLevels = links.ToArray();
    }

    void OnDrawGizmos()
    {
        if (!_collider)
        {
            _collider = GetComponent<BoxCollider>();
        }
        // Draws at the transform's position with the collider's size, ignoring the collider's
        // center and the transform's scale and rotation.
        Gizmos.color = new Color(0.5f, 0.9f, 0.5f, 0.3f);
        Gizmos.DrawCube(transform.position, _collider.size);
        
        Gizmos.color = new Color(0.4f, 0.7f, 0.7f, 0.4f);
        Gizmos.DrawWireCube(transform.position, _collider.size);
    }

    void OnDrawGizmosSelected()
    {
        if (!_collider)
        {
            _collider = GetComponent<BoxCollider>();
        }
    }
}
