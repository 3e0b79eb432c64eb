/*
 * Collects the objects a scene load makes with their own and parent ids, then Build puts each under
 * its parent's container (or the parent itself), keeping the local pose. Parents are found by guid
 * or by id, whichever the settings prefer, falling back to the other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Garlarel.SceneManagement.Loading
{
    public class HierarchyBuilder
    {
        private class Entry
        {
            public string Id;
            public string ParentId;
            public Guid? Guid;
            public Guid? ParentGuid;
            public GameObject Object;
            public GameObject Container;
        }

        private readonly PriorIdType _priorIdType;
        private readonly List<Entry> _entries = new List<Entry>();

        public HierarchyBuilder(PriorIdType priorIdType)
        {
            _priorIdType = priorIdType;
        }

        public void RegisterObject(string id, string parentId, Guid? guid, Guid? parentGuid, GameObject obj, GameObject container = null)
        {
            _entries.Add(new Entry { Id = id, ParentId = parentId, Guid = guid, ParentGuid = parentGuid, Object = obj, Container = container });
        }

        public void Build()
        {
            var byGuid = new Dictionary<Guid, Entry>();
            var byId = new Dictionary<string, Entry>();
            foreach (var e in _entries)
            {
                if (e.Guid.HasValue)
                    byGuid[e.Guid.Value] = e;
                if (e.Id != null)
                    byId[e.Id] = e;
            }

            foreach (var e in _entries)
            {
                Entry parent = null;
                bool FindByGuid() => e.ParentGuid.HasValue && byGuid.TryGetValue(e.ParentGuid.Value, out parent);
                bool FindById() => e.ParentId != null && byId.TryGetValue(e.ParentId, out parent);
                var found = _priorIdType == PriorIdType.Guid ? FindByGuid() || FindById() : FindById() || FindByGuid();
                if (!found || parent == e || parent.Object == e.Object)
                    continue;
                e.Object.transform.SetParent((parent.Container ?? parent.Object).transform, false);
            }
        }
    }
}
