namespace TelleRo.WebApi.Data.Repositories.Adverts
{
    /// <summary>
    /// Models a filter for adverzise repraisal
    /// </summary>
    public class AdvertFiltering
    {
        
    }

    
}
