namespace Server
{
    /// <summary>
    /// Scale factors of the positions an animation hands to TransformComponent.SetTheModelsPos.
    /// Camera-path waypoints already keep their positions in hundredths, as the transform does.
    /// </summary>
    public static class AnimateType
    {
        public const int Ani_CameraVideo = 1;
    }
}
