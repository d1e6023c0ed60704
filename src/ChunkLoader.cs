/*
 * Outcome codes for loading map files and for loading or creating planets, covering file,
 * JSON-parsing and save failures.
 */
using System.Text.Json;

public enum LoadMapResult {
	FileNotFound,
	ErrorParsingJSON,
	ParsedJSONnotDictionary,
	PixelDataNotArray,
	FailedToLoadFile,
	Success,
}

public enum LoadOrCreatePlanetResult
{
	Success,
	ErrorLoadingPlanet,
	ErrorCreatingPlanet,
	ErrorLoadingPlanetType,
	ErrorSavingPlanet,
}
