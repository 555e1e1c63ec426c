/*
 * Plays block-based video. A binary clip holds a header and, for each frame, one index per canvas
 * block pointing at a tile in an atlas texture. ValidateAnimation reads the header and the index
 * table, builds one quad per block on a MeshFilter and MeshRenderer, and gives it a
 * Sprites/Default material that uses the atlas. ApplyFrame steps forward one frame at a time and
 * rewrites each quad's UVs; negative indices skip runs of blocks, which keep their earlier UVs.
 * InvalidateAnimation drops the cached data, so the next validation rebuilds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class VideoSceneObject : BaseAnimatedSceneObject
{
	
	[Serializable]
	public class VideoAnimation : BaseAnimatedSceneObject.Animation 
	{
		public TextAsset  videoClip;
		public Texture2D videoTexture;
	}

	public List<VideoAnimation> animations;

	/// <summary>
	/// The setter casts to VideoAnimation, so assigning any other Animation type throws
	/// InvalidCastException.
	/// </summary>
	public override BaseAnimatedSceneObject.Animation currentAnimation 
	{
		get
		{
			return _currentAnimation;
		}
		set
		{
			_currentAnimation = (VideoAnimation) value;
		}
	}
	
	private VideoAnimation _currentAnimation;
	
	/// <summary>
	/// −1 means the header has not been read; GetNumFrames then reads the count from the clip.
	/// </summary>
	private int numFrames = -1;
	
	private int videoWidth;
	private int videoHeight;
	private int canvasWidth;
	private int canvasHeight;
	private int blockSize;
	private int xOffset;
	private int yOffset;
	private int[]       indices;
	private Vector3[]   vertices;
	private Vector2[]   vertUvs;
	private int[]       vertIndices;
	
	public string sortingLayerName = "front";
	public int sortingOrder = 9999;
	
	Mesh mesh;
	MeshRenderer renderer;
	MeshFilter filter;
	
	/// <summary>
	/// Last frame written to the UVs; −1 makes the first ApplyFrame start at frame 0.
	/// </summary>
	private int videoFrameIndex = -1;
	
	public bool debugDraw = false;

	/// <summary>
	/// Replaces a null list with an empty one, then yields each animation in order.
	/// </summary>
	public override IEnumerator GetEnumerator()
	{
		if (animations == null)
		{
			animations = new List<VideoAnimation>();
		}
		
		for( int i = 0; i < animations.Count; ++i) 
		{
			yield return animations[i];
		}
	}

	protected override void InvalidateAnimation()
	{
		numFrames = -1;
		indices = null;
		vertices = null;
		vertUvs = null;
		vertIndices = null;
		mesh = null;
		renderer = null;
		filter = null;
		videoFrameIndex = -1;
		
		base.InvalidateAnimation();
	}

	protected override void ValidateAnimation()
	{

		Stream  stream = new MemoryStream(_currentAnimation.videoClip.bytes);
		BinaryReader binaryReader = new BinaryReader(stream);
		
		// Skips 27 16-bit values (54 bytes) before the size fields; GetNumFrames skips the same
		// amount.
		for (int i = 0; i < 27; ++i) 
		{
			binaryReader.ReadInt16();
		}

		videoWidth = binaryReader.ReadInt32();
		videoHeight = binaryReader.ReadInt32();
		canvasWidth = binaryReader.ReadInt32();
		canvasHeight = binaryReader.ReadInt32();
		numFrames = binaryReader.ReadInt32();
		blockSize = binaryReader.ReadInt32();
		xOffset = binaryReader.ReadInt32();
		yOffset = binaryReader.ReadInt32();

		
		// Example: a 640×480 canvas with 16-pixel blocks gives 40×30 = 1200 blocks, so each frame
		// holds 1200 four-byte indices.
		int canvasWidthInBlocks = canvasWidth / blockSize;
		int canvasHeightInBlocks = canvasHeight / blockSize;
		
		
		int numIndicies	= numFrames * canvasWidthInBlocks * canvasHeightInBlocks;
		
		indices = new int[numIndicies];
		byte[] indicesBytes = binaryReader.ReadBytes(4 * numIndicies);
		// BlockCopy reinterprets the bytes as ints in the machine's byte order.
		Buffer.BlockCopy(indicesBytes,0,indices,0,indicesBytes.Length);
		
		int numVertices = 4*canvasWidthInBlocks*canvasHeightInBlocks;
		vertices = new Vector3[numVertices];
		vertUvs = new Vector2[numVertices];
		vertIndices = new int[numVertices/4*6];
		
		int i0		= 0;
		int j0		= 0;
		// One pixel is 0.01 world units. Vertices are shifted left and up by half the video size,
		// then by the offsets; with a 640-pixel-wide video and xOffset 0, block 0 starts at x =
		// −3.2.
		float sc	= 0.01f * blockSize; // block scale
		for(int by = 0; by < canvasHeightInBlocks; ++by) 
		{
			for(int bx = 0; bx < canvasWidthInBlocks; ++bx) 
			{
				// Per block the corner order is top-left, top-right, bottom-left, bottom-right.
				vertices[i0++] = new Vector3 (bx * sc - 0.005f * videoWidth-0.01f*xOffset, - by * sc + 0.005f * videoHeight +0.01f*yOffset, 0);
				vertices[i0++] = new Vector3 ((bx + 1) * sc - 0.005f * videoWidth-0.01f*xOffset, - by * sc + 0.005f * videoHeight +0.01f*yOffset, 0);
				vertices[i0++] = new Vector3 (bx * sc - 0.005f * videoWidth-0.01f*xOffset, - (by + 1) * sc + 0.005f * videoHeight +0.01f*yOffset, 0);
				vertices[i0++] = new Vector3 ((bx + 1) * sc - 0.005f * videoWidth-0.01f*xOffset, - (by + 1) * sc + 0.005f * videoHeight +0.01f*yOffset, 0);
				
				// Two triangles per quad: corners (0,2,3) and (3,1,0).
				vertIndices[j0++] = 4 * (bx + by * canvasWidthInBlocks);
				vertIndices[j0++] = 2 + 4 * (bx + by * canvasWidthInBlocks);
				vertIndices[j0++] = 3 + 4 * (bx + by * canvasWidthInBlocks);
				vertIndices[j0++] = 3 + 4 * (bx + by * canvasWidthInBlocks);
				vertIndices[j0++] = 1 + 4 * (bx + by * canvasWidthInBlocks);
				vertIndices[j0++] = 4 * (bx + by * canvasWidthInBlocks);
			}
		}
		
		filter = GetComponent<MeshFilter>();
		
		if (null == filter) 
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		
		renderer = GetComponent<MeshRenderer>();
		
		if (null == renderer) 
		{
			renderer = gameObject.AddComponent<MeshRenderer>();
		}

		renderer.sortingLayerName = sortingLayerName;
		renderer.sortingOrder = sortingOrder;
		
		mesh = filter.mesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = vertUvs;
		mesh.triangles = vertIndices;

		// The old material is destroyed before a new one is assigned.
		Destroy(renderer.material);
		renderer.material = new Material(Shader.Find("Sprites/Default"));
		renderer.material.mainTexture = _currentAnimation.videoTexture;

		base.ValidateAnimation ();
		
		binaryReader.Close();
		stream.Close();
	}

	/// <summary>
	/// Before validation, reads the frame count straight from the header: it skips the same 54
	/// bytes and the four size fields, and it does not store the value.
	/// </summary>
	protected override int GetNumFrames()
	{
		if(numFrames < 0) 
		{
			Stream  stream = new MemoryStream(_currentAnimation.videoClip.bytes);
			BinaryReader binaryReader = new BinaryReader(stream);
			
			
			for (int i = 0; i < 27; ++i) 
			{
				binaryReader.ReadInt16();
			}

			binaryReader.ReadInt32();
			binaryReader.ReadInt32();
			binaryReader.ReadInt32();
			binaryReader.ReadInt32();
			
			return binaryReader.ReadInt32();
		}
		
		return numFrames;
	}

	/// <summary>
	/// Advances one frame at a time, wrapping at numFrames, and applies every frame in between,
	/// because blocks skipped in a frame keep the UVs of earlier ones. Example: at frame 5 of 8, a
	/// request for 2 applies 6, 7, 0, 1, 2. Negative requests are clamped to 0.
	/// </summary>
	protected override void ApplyFrame(int frameIndex)
	{
		if (numFrames > 0) 
		{
			frameIndex = Utils.Max (frameIndex, 0);
			
			while(videoFrameIndex != frameIndex) 
			{
				++videoFrameIndex;
				videoFrameIndex %= numFrames;
				
				ApplyVideoFrame(videoFrameIndex);
			}
		}
	}
	
	private void ApplyVideoFrame(int frameN)
	{
		int canvasWidthInBlocks 	= canvasWidth / blockSize;
		int canvasHeightInBlocks 	= canvasHeight / blockSize;
		// Atlas size in whole blocks.
		int videoWidthInBlocks 		= _currentAnimation.videoTexture.width / blockSize;
		int videoHeightInBlocks     = _currentAnimation.videoTexture.height / blockSize;
		// One texel in UV units; each corner below is moved one texel toward the inside of its
		// tile.
		float uvScaleX 				= 1.0f / _currentAnimation.videoTexture.width;
		float uvScaleY				= 1.0f / _currentAnimation.videoTexture.height;
		
		// Debug mode zeroes every UV first, so blocks this frame skips show the atlas corner
		// instead of their older contents.
		if(debugDraw) 
		{
			for (int i = 0; i < canvasWidthInBlocks * canvasHeightInBlocks; ++i) 
			{
				vertUvs[i << 2].x = 0;
				vertUvs[i << 2].y = 0;
				
				vertUvs[(i << 2) + 1].x = 0;
				vertUvs[(i << 2) + 1].y = 0;
				
				vertUvs[(i << 2) + 2].x = 0;
				vertUvs[(i << 2) + 2].y = 0;
				
				vertUvs[(i << 2) + 3].x = 0;
				vertUvs[(i << 2) + 3].y = 0;
			}
		}
		
		int j;
		for (int i = 0; i < canvasWidthInBlocks * canvasHeightInBlocks; i = j) 
		{
			j = i + 1;
			
			// Formula: 	x + y * canvasWidthInBlocks + n * canvasWidthInBlocks * canvasHeightInBlocks
			int x = i % canvasWidthInBlocks;
			int y = i / canvasWidthInBlocks;
			
			int srcIndx = indices[x + y * canvasWidthInBlocks + frameN * (canvasWidthInBlocks * canvasHeightInBlocks)];
			int dstIndx = 4 * i;
			
			// A value of −k leaves this block and the next k−1 unchanged; −3 at block 10 resumes
			// at block 13.
			if(srcIndx < 0) 
			{
				j = i + -srcIndx;
			} 
			else 
			{
				// Tile position in the atlas: in an atlas 8 blocks wide, index 19 gives column 3,
				// row 2.
				int sx 	= srcIndx % (videoWidthInBlocks);
				int sy 	= srcIndx / (videoWidthInBlocks);
				
				vertUvs[dstIndx].x 		= (float)sx / videoWidthInBlocks + uvScaleX;
				// V is flipped because atlas rows count down from the top while UV v counts up
				// from the bottom.
				vertUvs[dstIndx].y 		= 1 - ((float)sy / videoHeightInBlocks + uvScaleY);
				vertUvs[dstIndx + 1].x 	= (float)(sx + 1) / videoWidthInBlocks - uvScaleX;
				vertUvs[dstIndx + 1].y 	= 1 - ((float)sy / videoHeightInBlocks + uvScaleY);
				vertUvs[dstIndx + 2].x 	= (float)sx / videoWidthInBlocks + uvScaleX;
				vertUvs[dstIndx + 2].y 	= 1 - ((float)(sy + 1) / videoHeightInBlocks - uvScaleY);
				vertUvs[dstIndx + 3].x 	= (float)(sx + 1) / videoWidthInBlocks - uvScaleX;
				vertUvs[dstIndx + 3].y 	= 1 - ((float)(sy + 1) / videoHeightInBlocks - uvScaleY);
			} 
		}
		
		// Reassigning the array sends the changed UVs to the mesh.
		mesh.uv = vertUvs;
	}
}
