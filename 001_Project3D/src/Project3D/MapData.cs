/*
 * Holds a grid map as a flat array of cell entries, indexed z*MaxX + x, where each entry stacks
 * tile chips with a height and a shape. GetCell clamps positions into the grid. Wall and ground
 * queries walk the cells a segment crosses, test each chip's shape, keep the hit with the smallest
 * L, and stop at the first cell, column or row that yields one. Rectangular areas pick which area
 * model is loaded, from the asset bundle when one is set and from Resources otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace Project3D
{
	[System.Serializable]public struct MapObjectData
	{
		public int ID;
		public Vector3 Pos;
		public MapObjectData(int id,Vector3 pos)
		{
			ID = id;
			Pos = pos;
		}
	}
	[System.Serializable]public struct MapAreaData
	{
		public int ID;
		public int minX;
		public int maxX;
		public int minZ;
		public int maxZ;
		public MapAreaData(int id,int minX,int maxX,int minZ,int maxZ)
		{
			ID = id;
			this.minX = minX;
			this.maxX = maxX;
			this.minZ = minZ;
			this.maxZ = maxZ;
		}
		/// <summary>
		/// Both bounds are inclusive: with minX 0 and maxX 10, x = 10 is inside.
		/// </summary>
		public bool IsinArea(Vector3 pos)
		{
			if(pos.x < minX ||
				pos.x > maxX ||
				pos.z < minZ ||
				pos.z > maxZ) return false;
			return true;
		}
	}

	[System.Serializable]
	public struct MapChipDataArray
	{
		public MapChipData[] array;
		public MapChipDataArray(IEnumerable<MapChipData> e)
		{
			this.array = e.ToArray();
		}
	}
	[System.Serializable]
	public struct MapChipData 
	{
		/// <summary>
		/// TileID selects the shape through TileTable, and Y is the chip's integer height within
		/// its cell.
		/// </summary>
		public int TileID;
		public int Y;
		public TileType Type;
		public MapChipData(int id,int y,int type)
		{
			this.TileID = id;
			this.Y = y;
			this.Type = (TileType)type;
		}
		public TileShapeData Shape
		{
			get{return TileTable.GetTileShape(TileID);}
		}
	}
	public class MapData : ScriptableObject
	{
		/// <summary>
		/// Indexing throughout assumes MaxX*MaxZ entries in row-major order (z*MaxX + x). Each
		/// entry may hold several chips at different heights.
		/// </summary>
		public MapChipDataArray[] tiles;
		public int MaxX;
		public int MaxZ;
		public MapAreaData[] Area;
		public MapObjectData[] Objects;
		public int[] ObjectOffset;
		public int[] ObjectSize;
		public GameObject GetModel(int areaID)
		{
			// The model name is the asset name plus the area ID; for example, map "Town" with area
			// 2 gives "3D/MapModels/Town_2". Bundle loads use the mapped file name with ".obj"
			// appended.
			string path = string.Format("3D/MapModels/{0}_{1}",this.name,areaID);
			if(GSYS.assetBundleResources != null)
			{
				return GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(path) +".obj") as GameObject;
			}
			return Resources.Load<GameObject>(path);
		}
		/// <summary>
		/// Returns the first area in array order that contains pos. A position in no area falls
		/// back to 0, the same result as the first area.
		/// </summary>
		public int GetAreaID(Vector3 pos)
		{
			for(int i=0;i<Area.Length;i++)
			{
				if(Area[i].IsinArea(pos) == true) return i;
			}
			return 0;
		}
		public void Draw(Vector3 ofs,bool GroundFlag = false)
		{
			Vector3 temp = Vector3.zero;
			// Walks entries in storage order, advancing x and wrapping to the next z at MaxX, so
			// temp tracks each entry's cell while chips are drawn at their own Y.
			for(int i=0;i<tiles.Length;i++)
			{
				MapChipData[] array = tiles[i].array;
				for(int j=0;j<array.Length;j++)
				{
					array[j].Shape.Draw(new Vector3(temp.x,array[j].Y,temp.z)+ofs,GroundFlag);
				}
				temp.x += 1;
				if(temp.x >= MaxX)
				{
					temp.x = 0;
					temp.z += 1;
				}
			}
		}
		public Mesh GetMesh(Vector3Int start,Vector3Int end)
		{
			// Only X and Z are clamped into the grid, and Y of start and end is not used.
			if(start.x < 0) start.x = 0;
			if(start.z < 0) start.z = 0;
			if(end.x >= this.MaxX) end.x = this.MaxX-1;
			if(end.z >= this.MaxZ) end.z = this.MaxZ-1;
			// Aggregate without a seed merges the meshes pairwise and throws if the range produces
			// no meshes.
			return GetMeshs(start,end).Aggregate(MeshExtentions.MeshCombine);
		}
		IEnumerable<Mesh> GetMeshs(Vector3Int start,Vector3Int end)
		{
			for(int z = start.z ;z <= end.z;z++)
			{
				for(int x = start.x;x <= end.x;x++)
				{
					int index = (z * this.MaxX) + x;
					// Each chip mesh is placed at its cell and chip height, lifted 0.01 units.
					IEnumerable<Mesh> array = this.tiles[index].array.Select(y=>y.Shape.GetMesh(new Vector3(x,(float)y.Y+0.01f,z)));
					foreach(var i in array) yield return i;
				}
			}
		}
		public Vector3Int GetCell(Vector3 pos)
		{
			// Floors pos, clamps x and z into the grid, and clamps y only from below. For example,
			// (-0.5, 2.7, 12.3) with MaxZ 10 gives (0, 2, 9).
			Vector3Int cell = Vector3Int.FloorToInt(pos);
			if(cell.x < 0)cell.x = 0;
			else if(cell.x >= this.MaxX)cell.x = this.MaxX-1;
			if(cell.y < 0)cell.y = 0;
			if(cell.z < 0)cell.z = 0;
			else if(cell.z >= this.MaxZ)cell.z = this.MaxZ-1;
			return cell;
		}

		/// <summary>
		/// Tests every chip in entry i as a wall against the min and max segments, setting cell.y
		/// to each chip's height. It returns m replaced by any hit with a smaller L.
		/// </summary>
		HitData GetHitData(HitData m,int i,Vector3Int cell,ref Segment3 min,ref Segment3 max,ref MeshType layer)
		{
			MapChipData[] array = this.tiles[i].array;
			for(int j=0;j<array.Length;j++)
			{
				cell.y = array[j].Y;
				HitData r = array[j].Shape.GetHitWall(cell,min,max,layer);
				if(r.isHit == true && m.L > r.L)
				{
					m = r;
				}
			}
			return m;
		}
		public HitData GetHitWallX(Segment3 min,Segment3 max,MeshType layer)
		{
			HitData hitData = HitData.Null;
			Vector3Int cell = GetCell(min.s);
			// Sweeps X columns from one cell left of min's cell to the column at ceil(max.s.x). A
			// negative x velocity sweeps from high x down, otherwise from low x up. Each column
			// scans every Z in range, and the sweep ends after the first column with a hit. For
			// example, min.s.x 3.2 and max.s.x 4.8 give columns 5, 4, 3, 2 when moving left.
			if(min.v.x < 0.0f)
			{
				// 左回り
				int endX = Mathf.CeilToInt(max.s.x);
				int startX = cell.x-1;
				int startZ = cell.z-1;
				int endZ = Mathf.CeilToInt(max.s.z);

				if(endX >= this.MaxX)endX = this.MaxX-1;
				if(startX < 0) startX = 0;
				if(startZ < 0) startZ = 0;
				if(endZ >= this.MaxZ) endZ = this.MaxZ-1;

				for(cell.x = endX;cell.x >= startX;cell.x--)
				{
					for(cell.z = startZ;cell.z <= endZ;cell.z++)
					{
						int i = cell.z * this.MaxX + cell.x;
						hitData = GetHitData(hitData,i,cell,ref min,ref max,ref layer);
					}
					if(hitData.isHit == true) break;
				}
			}else
			{
				// 右回り
				int startX = cell.x-1;
				int endX = Mathf.CeilToInt(max.s.x);
				int startZ = cell.z-1;
				int endZ = Mathf.CeilToInt(max.s.z);

				if(startX < 0) startX = 0;
				if(endX >= this.MaxX) endX = this.MaxX-1;
				if(startZ < 0) startZ = 0;
				if(endZ >= this.MaxZ) endZ = this.MaxZ-1;

				for(cell.x = startX;cell.x <= endX;cell.x++)
				{
					for(cell.z = startZ;cell.z <= endZ;cell.z++)
					{
						int i = cell.z * this.MaxX + cell.x;
						hitData = GetHitData(hitData,i,cell,ref min,ref max,ref layer);
					}
					if(hitData.isHit == true) break;
				}
			}
			return hitData;
		}
		public HitData GetHitWallZ(Segment3 min,Segment3 max,MeshType layer)
		{
			HitData hitData = HitData.Null;
			Vector3Int cell = GetCell(min.s);

			// Same sweep over Z rows, ordered by the sign of z velocity.
			if(min.v.z < 0.0f)
			{
				// 左回り
				int startX = cell.x-1;
				int endX = Mathf.CeilToInt(max.s.x);
				int endZ = Mathf.CeilToInt(max.s.z);
				int startZ = cell.z-1;
				if(startX < 0) startX = 0;
				if(endX >= this.MaxX) endX = this.MaxX-1;
				if(endZ >= this.MaxZ) endZ = this.MaxZ-1;
				if(startZ < 0) startZ = 0;
				for(cell.z = endZ;cell.z >= startZ;cell.z--)
				{
					// Here x runs from startX up to but not including endX.
					for(cell.x = startX;cell.x < endX;cell.x++)
					{
						int i = cell.z * this.MaxX + cell.x;
						hitData = GetHitData(hitData,i,cell,ref min,ref max,ref layer);
					}
					if(hitData.isHit == true) break;
				}
			}else
			{
				// 右回り
				int startX = cell.x-1;
				int endX = Mathf.CeilToInt(max.s.x);
				int startZ = cell.z-1;
				int endZ = Mathf.CeilToInt(max.s.z);
				if(startX < 0) startX = 0;
				if(endX >= this.MaxX) endX = this.MaxX-1;
				if(startZ < 0) startZ = 0;
				if(endZ >= this.MaxZ) endZ = this.MaxZ-1;
				for(cell.z = startZ;cell.z <= endZ;cell.z++)
				{
					for(cell.x = startX;cell.x < endX;cell.x++)
					{
						int i = cell.z * this.MaxX + cell.x;
						hitData = GetHitData(hitData,i,cell,ref min,ref max,ref layer);
					}
					if(hitData.isHit == true) break;
				}
			}

			return hitData;
		}
		
		/// <summary>
		/// Yields the cells crossed by the segment from s along v, in order, starting with s's
		/// clamped cell; a zero v yields only that cell. Negative axes are mirrored (coordinates
		/// negated, with adj shifting the index by one) so that c only ever increases, and each
		/// result is mapped back with sign and adj. For example, s=(0.5,_,0.5) and v=(2,0,1) yield
		/// cells (0,0), (1,0), (1,1), (2,1), then stop when ax=1.25 and az=1.5 both pass 1.
		/// </summary>
		IEnumerable<Vector3Int> GetCells(Vector3 s,Vector3 v)
		{
			var initC = GetCell(s);
			yield return initC;
		   	int signX = 1,signZ = 1;
		   	int adjX = 0,adjZ = 0;
			if(v.x < 0.0f)
			{
			    s.x =  s.x * -1.0f;
		    	v.x = v.x * -1.0f;
		     	signX = -1;
		      	adjX = 1;
			}
			if(v.z < 0.0f)
			{
			    s.z =  s.z * -1.0f;
		    	v.z = v.z * -1.0f;
		      	signZ = -1;
		       	adjZ = 1;
			}
		   	Vector3Int c = new Vector3Int();
		    c.x = signX * (initC.x + adjX);
		    c.z = signZ * (initC.z + adjZ);
			if(v.x == 0 && v.z == 0) yield break;
			int cnt = 0;
			while(cnt < 1000)
			{
				cnt++;
				// ax and az are the fractions of v needed to reach the next x or z cell boundary.
				// The smaller one steps, and a tie steps both axes.
				float ax = (v.x == 0.0f) ? float.MaxValue : (float)((c.x + 1) - s.x) / v.x;
				float az = (v.z == 0.0f) ? float.MaxValue : (float)((c.z + 1) - s.z) / v.z;
			    if(ax > 1f && az > 1f) yield break;
			    if(ax < az)c.x += 1;
			    else if(az < ax) c.z += 1;
			    else
			    {
			        c.x += 1;
			        c.z += 1;
			    }
				Vector3Int newC = new Vector3Int();
		    	newC.x = signX * (c.x + adjX);
		     	newC.z =  signZ * (c.z + adjZ);
				if(IsOut(newC)) yield break;
				yield return newC;
			    // When the segment passes exactly through a corner, both side cells are also
			    // yielded so neither is skipped.
			    if(ax == az)
			    {
			       	yield return new Vector3Int(signX * (c.x + adjX),initC.y,signZ * ((c.z - 1) + adjZ));
			        yield return new Vector3Int(signX * ((c.x - 1) + adjX),initC.y,signZ * (c.z + adjZ));
			   	}
			}
			Debug.LogError("loopover");
		}
		/// <summary>
		/// 壁判定
		/// </summary>
		/// <param name="seg">線を指定（ベクトルの方向が重要）</param>
		/// <param name="size">面の大きさを指定</param>
		/// <param name="layer">メッシュのタイプ MeshMask.Wall OR MeshMask.Ground</param>
		public HitData GetWall(Segment3 seg,Vector3 size,MeshType layer)
		{
			// min and max shift the segment start by -size and +size so that chip shapes test both
			// faces of the box. Cells are walked from the centre segment only.
			Segment3 min = new Segment3(seg.s-size,seg.v);
			Segment3 max = new Segment3(seg.s+size,seg.v);
			HitData hitData = HitData.Null;
			foreach(Vector3Int c in GetCells(seg.s,seg.v))
			{
					int i = c.z * this.MaxX + c.x;
					MapChipData[] array = this.tiles[i].array;
					for(int j=0;j<array.Length;j++)
					{
						Vector3Int cell = c;
						cell.y = array[j].Y;
						HitData r = array[j].Shape.GetHitWall(cell,min,max,layer);
						if(r.isHit == true && hitData.L > r.L)
						{
							hitData = r;
						}
					}
					// Cells come in order along v, so the search stops at the first cell with a
					// hit and keeps its nearest chip.
					if(hitData.isHit == true) break;
			}
			return hitData;
		}
		
		/// <summary>
		/// The same cell walk as above, using the bare segment with no size offset.
		/// </summary>
		public HitData GetWall(Segment3 seg,MeshType layer)
		{
			HitData hitData = HitData.Null;
			foreach(Vector3Int c in GetCells(seg.s,seg.v))
			{
					int i = c.z * this.MaxX + c.x;
					MapChipData[] array = this.tiles[i].array;
					for(int j=0;j<array.Length;j++)
					{
						Vector3Int cell = c;
						cell.y = array[j].Y;
						HitData r = array[j].Shape.GetHitWall(cell,seg,layer);
						if(r.isHit == true && hitData.L > r.L)
						{
							hitData = r;
						}
					}
					if(hitData.isHit == true) break;
			}
			return hitData;
		}
		public HitData GetGround(Vector3 pos,float vy,MeshType layer)
		{
			TileType type;
			return GetGround(pos,vy,layer,out type);
		}
		/// <summary>
		/// Tests only the single cell under pos with a vertical segment of length vy. It returns
		/// the nearest chip hit, with that chip's TileType in type; type stays NONE when nothing
		/// hits.
		/// </summary>
		public HitData GetGround(Vector3 pos,float vy,MeshType layer,out TileType type)
		{
			HitData hitData = HitData.Null;
			type = TileType.NONE;
			Segment3 seg = new Segment3(pos,new Vector3(0.0f,vy,0.0f));
			Vector3Int cell = GetCell(new Vector3(pos.x,0,pos.z));
			MapChipData[] array = this.tiles[cell.z*this.MaxX + cell.x].array;
			for(int j=0;j<array.Length;j++)
			{
				cell.y = array[j].Y;
				HitData r = array[j].Shape.GetHitGround(cell,seg,layer);
				if(r.isHit == true && hitData.L > r.L)
				{
					hitData = r;
					type = array[j].Type;
				}
			}
			return hitData;
		}
		/// <summary>
		/// A ground test along any segment, walking cells as GetWall does and stopping at the first
		/// cell with a hit.
		/// </summary>
		public HitData GetGround(Segment3 seg,MeshType layer,out TileType type)
		{
			type = TileType.NONE;
			HitData hitData = HitData.Null;
			foreach(Vector3Int c in GetCells(seg.s,seg.v))
			{
					int i = c.z * this.MaxX + c.x;
					MapChipData[] array = this.tiles[i].array;
					for(int j=0;j<array.Length;j++)
					{
						Vector3Int cell = c;
						cell.y = array[j].Y;
						HitData r = array[j].Shape.GetHitGround(cell,seg,layer);
						if(r.isHit == true && hitData.L > r.L)
						{
							hitData = r;
							type = array[j].Type;
						}
					}
					if(hitData.isHit == true) break;
			}
			return hitData;
		}

		/// <summary>
		/// x must lie in [0, MaxX) and z in [0, MaxZ), and y is not checked.
		/// </summary>
		public bool IsOut(Vector3 pos)
		{
			if(pos.x < 0.0f || pos.x >= this.MaxX ||
				pos.z < 0.0f || pos.z >= this.MaxZ) return true;
			return false;
		}

		public MapChipData[] GetTile(Vector3 pos)
		{
			// Because GetCell clamps the position, one outside the grid returns the nearest edge
			// entry.
			Vector3Int vec = GetCell(pos);
			return this.tiles[vec.z * this.MaxX + vec.x].array;
		}
	}
}
