namespace ralmeVio.CMS
{
    /// <summary>
    /// The kinds of root folder ResourceCategory.SelResourceCategoryByType finds, as the folder kinds the editors
    /// create them with (agent photos: System or Image, listing pictures: Listings).
    /// </summary>
    public static class ResourceCategoryTypes
    {
        public const CategoryType Generic = CategoryType.Generic;
        public const CategoryType IMAGE = CategoryType.Image;
        public const CategoryType ImagePropertyType = CategoryType.System;
        public const CategoryType Listings = CategoryType.Listings;
    }
}
