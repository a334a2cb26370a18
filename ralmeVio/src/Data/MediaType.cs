namespace ralmeVio.Data
{
    /// <summary>
    /// The kind of a media item of a listing or a person.
    /// </summary>
    public enum MediaType
    {
        Picture = 0,
        Image = 1,
        Video = 2,
        VideoLink = 3,
        Video3DLink = 4,
        VirtualTour = 5,
        VirtualTourLink = 6,
        FloorPlan = 7,
        Brochure = 8,
        Experience = 9
    }
}
