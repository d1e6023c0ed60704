/*
 * Stores grid size in chunks; width and height scale at 64 units per chunk.
 */
namespace Atomcraft;

public struct SimulationArea(int chunksWide, int chunksTall){
	public int ChunksWide = chunksWide;
	public int ChunksTall = chunksTall;

	public int GetWidth() => ChunksWide * 64;
	public int GetHeight() => ChunksTall * 64;
}
