/*
 * Map area object. SetModel loads the map data, creates the area model (or an empty GameObject
 * when none exists), and sets the map texture on the first renderer not named object_gim. It then
 * places the area's map objects and builds the array cache. Every collision query shifts world
 * positions into map-local ones by subtracting Position, asks MapData, and adds Position back to
 * the hit point.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Project3D
{
	/// <summary>
	/// マップ
	/// </summary>
	public class TiledMapObject : FieldObject
	{
		public bool GizmoDrawFlag;
		public MapData MapData;

		public override void SetModel(int modelID)
		{
			// The previous model is destroyed first, so repeated calls leave no old model. MapData
			// is loaded only when unset, so data already assigned is kept even if modelID differs.
			if (Model != null)
				GameObject.Destroy(Model);
			ModelID = modelID;
			if (MapData == null)
				MapData = DataTable.GetMapData(modelID);

			//	モデルセット
			var	obj = MapData.GetModel(AreaID);
			Model = DataTable.Create(obj, transform, gameObject.layer);
			if (Model == null){
				Model = new GameObject();
				Model.transform.SetParent(transform);
			}

			var texture = DataTable.GetMapTexture(modelID);
			Renderer[] renderers = Model.GetComponentsInChildren<Renderer>();
            Renderer renderer = renderers.FirstOrDefault(x => x.name != "object_gim");
			
			if (renderer != null)
				renderer.sharedMaterial.SetTexture("_MainTex", texture);
			CreateMapObject();
			ArrayCache = new ArrayCacheData( Model );

			SetShowFlag( FieldManager.ShowFlag );
		}

		protected override void SetActiveCore(bool value)
		{
			// Only renderers are toggled, so the GameObject itself stays active.
			ActiveFlag = value;
			var datas = Model.GetComponentsInChildren<Renderer>();
			foreach(var data in datas)
				data.enabled = value;
		}

		private void CreateMapObject()
		{
			if (AreaID >= MapData.ObjectOffset.Length) { return; }
			// Each area owns a contiguous slice of Objects. For example, offset 10 and size 3 give
			// Objects[10] to Objects[12]. Areas past the table have no objects.
			int offset = MapData.ObjectOffset[AreaID];
			int size = MapData.ObjectSize[AreaID];
			for (int i=0;i<size ; ++i )
			{
				MapObjectData data	= MapData.Objects[offset + i];
				GameObject	obj		= DataTable.GetMapObject( data.ID );
				GameObject	mobj	= DataTable.Create( obj ,Model.transform,gameObject.layer );

				// Each object keeps its prefab rotation, gets an extra 180° turn about Y, and is
				// set to data.Pos.
				var	rot = mobj.transform.rotation * Quaternion.Euler( 0.0f , 180.0f , 0.0f );
				mobj.transform.SetPositionAndRotation( data.Pos , rot );
			}
		}

		public override void OnChangeArea(int id)
		{
		}

		public override HitData GetHitX(HitCheckData obj)
		{
			Vector3	p = obj.pos - Position;
			float	x = obj.v.x;
			x += (x<0)? -obj.size.x :(x>0)?obj.size.x:0;

			// Unlike the leading-edge sweep on the other axis alone, these segments also carry the
			// vertical velocity, so the wall test follows a sloped path.
			var	seg = new Segment3( p + new Vector3( 0, -obj.size.y, -obj.size.z ) , new Vector3( x, obj.v.y, 0 ) );
			var	seg2 = new Segment3( p + new Vector3( 0, obj.size.y , obj.size.z ) , new Vector3( x, obj.v.y, 0 ) );
			var hit = MapData.GetHitWallX(seg, seg2,obj.MeshType);
			hit.pos += Position;
			return hit;
		}

		public override HitData GetHitZ(HitCheckData obj)
		{
			Vector3	p = obj.pos - Position;
			float	z = obj.v.z;
			z += (z<0)? -obj.size.z :(z>0)?obj.size.z:0;

			var	seg = new Segment3( p + new Vector3( - obj.size.x, -obj.size.y, 0 ) , new Vector3( 0, obj.v.y, z ) );
			var	seg2 = new Segment3( p + new Vector3( obj.size.x , obj.size.y , 0 ) , new Vector3( 0, obj.v.y, z ) );
			var hit = MapData.GetHitWallZ(seg, seg2 , obj.MeshType);
			hit.pos += Position;
			return hit;
		}

		public override HitObjectData GetHitY(HitCheckData obj)
		{
			TileType	type;
            Vector3 p = obj.pos - Position;
			float y	= obj.v.y;
			y += (y<0)? -obj.size.y :(y>0)?obj.size.y:0;

			var	hit = MapData.GetGround(p,y,obj.MeshType, out type );
			hit.pos += Position;

			// Further probes go down from the four corners, with positive-side corners pulled in
			// by 0.01. The nearest hit wins, its tile type goes with it, and GimID is taken from
			// that type.
			p.x = obj.pos.x + obj.size.x - 0.01f;
			p.z = obj.pos.z + obj.size.z - 0.01f;
			p.x -= Position.x; p.z -= Position.z;
			TileType type2;
			var hit2 = MapData.GetGround(p, y, obj.MeshType, out type2);
			hit2.pos += Position;
			if (hit2.isHit && hit.L > hit2.L)
			{
				hit = hit2;
				type = type2;
			}
			p.x = obj.pos.x - obj.size.x;
			p.z = obj.pos.z + obj.size.z - 0.01f;
			p.x-=Position.x; p.z-=Position.z;
			hit2 = MapData.GetGround(p, y, obj.MeshType, out type2);
			hit2.pos += Position;
			if (hit2.isHit && hit.L > hit2.L)
			{
				hit = hit2;
				type = type2;
			}
			p.x = obj.pos.x + obj.size.x - 0.01f;
			p.z = obj.pos.z - obj.size.z;
			p.x-=Position.x; p.z-=Position.z;
			hit2 = MapData.GetGround(p, y, obj.MeshType, out type2);
			hit2.pos += Position;
			if (hit2.isHit && hit.L > hit2.L)
			{
				hit = hit2;
				type = type2;
			}
			p.x = obj.pos.x - obj.size.x;
			p.z = obj.pos.z - obj.size.z;
			p.x-=Position.x; p.z-=Position.z;
			hit2 = MapData.GetGround(p, y, obj.MeshType, out type2);
			hit2.pos += Position;
			if (hit2.isHit && hit.L > hit2.L)
			{
				hit = hit2;
				type = type2;
			}


			return new HitObjectData(this, hit,type) { GimID = TileUtility.GetGimmickID(type) };
		}

		public override HitObjectData GetGroundData(Segment3 seg, MeshType type) 
		{
			// The start is moved into map-local space, and the hit point is moved back to world
			// space afterward.
			seg.s -= Position;
			TileType t;
			var hit = MapData.GetGround(seg, type, out t);
			hit.pos += Position;
			return new HitObjectData(this, hit,t) { GimID = TileUtility.GetGimmickID(t) };
        }

		public override HitObjectData GetWallData(Segment3 seg, MeshType type) 
		{
			seg.s -= Position;
			var hit = MapData.GetWall(seg,type);
			hit.pos += Position;
			return new HitObjectData(this, hit);
		}
		public override HitObjectData GetWallData(Segment3 seg, Vector3 size, MeshType type)
		{
			seg.s -= Position;
			var hit = MapData.GetWall(seg, size, type);
			hit.pos += Position;
			return new HitObjectData(this, hit);
		}

		public override void Draw()
		{
			// Drawing is handed to MapData at this object's position. GizmoDrawFlag is passed
			// along with it.
			MapData.Draw(Position,GizmoDrawFlag);
		}
	}
}
