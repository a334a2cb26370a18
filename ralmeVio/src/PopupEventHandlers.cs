/*
 * Declares handler signatures for CatPopupEventArgs and FeaturedPropertyBoxEventArgs events.
 */
using ralmeVio.Web;

public delegate void CatPopupEventHandler(object sender, CatPopupEventArgs e);

public delegate void FeaturedPropertyBoxEventHandler(object sender, FeaturedPropertyBoxEventArgs e);
