namespace TelleRo.WebApi.Data.Repositories.Adverts
{
    /// <summary>
    /// Models a filter for advert retrieval
    /// </summary>
    public class AdvertFiltering
    {
        
    }

    
}
