public class MaterialStepResult
{
    public bool Shifted = false;
    /// <summary>
    /// Has no default, so every constructor call must state whether the step changed anything.
    /// </summary>
    public bool SomethingHappened;
    /// <summary>
    /// -1 means no sound.
    /// </summary>
    public int AudioCueId = -1;
    
    /// <summary>
    /// Creates a new MaterialStepResult with the given parameters.
    /// By default, AudioCueId is set to -1 and Shifted is set to false.
    /// </summary>
    /// <param name="somethingHappened">True if something happened, false if not.</param>
    public MaterialStepResult(bool somethingHappened)
    {
        SomethingHappened = somethingHappened;
    }
}
