/*
 * Draws walls on the current floor. StartBuilding opens a chain, or keeps the open one; each
 * SetPoint adds a corner, reusing a corner closer than SnapDistance, and joins it to the previous
 * one with a wall. A point that lands on an existing corner closes a contour, so the rooms are
 * found again, and so does removing a corner. The preview wall follows the cursor from the last
 * corner while a chain is open.
 */
using Garlarel.RoomBuilderModule;
using UnityEngine;

namespace Garlarel
{
    public class FloorsBuilder
    {
        /// <summary>
        /// SetPoint reuses the first corner in the list that lies closer than this.
        /// </summary>
        public const float SnapDistance = 0.1f;
        /// <summary>
        /// The height given to floors that CurrentFloor creates on demand.
        /// </summary>
        public const float DefaultFloorHeight = 2.7f;

        private readonly Building _building;
        private readonly FloorMeshBuilder _meshBuilder = new FloorMeshBuilder();
        /// <summary>
        /// The corner the next wall starts from; null until the chain gets its first point.
        /// </summary>
        private WallCorner _last;

        public bool IsBuilding { get; private set; }
        public Wall PreviewWall { get; private set; }
        public Vector3? LastPoint => _last?.Position;

        public FloorsBuilder(Building building)
        {
            _building = building;
            // These are static events: cursor moves drive the preview, any removed wall marks the
            // rooms as changed, and a preview wall rebuilt by the mesh builder is stored here.
            PreviewWallCommand.OnPositionUpdated += UpdatePreview;
            CornerRemover.WallRemoved += wall => _roomsChanged = true;
            FloorMeshBuilder.OnPreviewWallUpdated += wall => PreviewWall = wall;
        }

        /// <summary>
        /// Set by WallRemoved while CornerRemover.Remove runs, and cleared by RemoveCorner right
        /// after.
        /// </summary>
        private bool _roomsChanged;

        public void RemoveCorner(WallCorner corner)
        {
            var floor = CurrentFloor;
            CornerRemover.Remove(corner, floor);
            // Rooms are rebuilt only when the removal took at least one wall with it.
            if (_roomsChanged)
                UpdateRooms(floor);
            _roomsChanged = false;
        }

        /// <summary>
        /// The contours are found first, then the room meshes are built, then each new room's
        /// ground updates wall hiding.
        /// </summary>
        private void UpdateRooms(Floor floor)
        {
            floor.UpdateRooms();
            _meshBuilder.BuildRooms(floor);
            foreach (var room in floor.Rooms)
                room.Ground.UpdateWallHiding();
        }

        public Floor CurrentFloor
        {
            get
            {
                // Missing floors are added up to the shown index, so with one floor and CurrFloor
                // 2, two floors are added.
                while (_building.Floors.Count <= FloorDisplayer.CurrFloor)
                    _building.Floors.Add(new Floor(DefaultFloorHeight));
                return _building.Floors[FloorDisplayer.CurrFloor];
            }
        }

        public void StartBuilding()
        {
            // A chain that is already open keeps its last corner.
            if (IsBuilding)
                return;
            IsBuilding = true;
            _last = null;
        }

        public void SetPoint(Vector3 point)
        {
            if (!IsBuilding)
                StartBuilding();
            var floor = CurrentFloor;
            var corner = floor.CornerCollection.WallCorners.Find(c => Vector3.Distance(c.Position, point) < SnapDistance);
            // A contour closes only when an existing corner is hit after the chain already has a
            // point.
            var closes = corner != null && _last != null;
            corner ??= new WallCorner(point);
            floor.CornerCollection.Add(corner);
            MeshBuilding.MeshFactory.Corner.UpdateMesh(corner, out _);
            // Hitting the same corner again adds no wall.
            if (_last != null && _last != corner)
            {
                var wall = new Wall(_last, corner, WallThicknessSetter.LeftThickness, WallThicknessSetter.RightThickness, floor);
                // The wall is registered on both corners, because the room search walks each
                // corner's walls.
                _last.AddWall(wall);
                corner.AddWall(wall);
                floor.Walls.Add(wall);
                // All walls of the floor are rebuilt, so joints at shared corners are updated too.
                _meshBuilder.BuildWalls(floor);
                if (closes)
                    UpdateRooms(floor);
            }
            // The chain goes on from this corner even after closing a contour, until StopBuilding.
            _last = corner;
        }

        public void StopBuilding()
        {
            IsBuilding = false;
            _last = null;
            // Destroys the preview's object, so no stray preview stays in the scene.
            if (PreviewWall?.Mesh != null)
                Object.Destroy(PreviewWall.Mesh.gameObject);
            PreviewWall = null;
        }

        private void UpdatePreview(Vector3 position)
        {
            if (!IsBuilding || _last == null)
                return;
            // The end corner is temporary: it is not added to the floor's corners and gets no
            // walls.
            var end = new WallCorner(position);
            if (PreviewWall == null)
            {
                PreviewWall = new Wall(_last, end, WallThicknessSetter.LeftThickness, WallThicknessSetter.RightThickness, CurrentFloor);
                MeshBuilding.MeshFactory.Wall2D.UpdateMesh(PreviewWall, out _);
            }
            else
                PreviewWall = _meshBuilder.RecreatePreviewWall(_last, end, PreviewWall);
            _meshBuilder.UpdatePreviewWall(PreviewWall);
        }
    }
}
