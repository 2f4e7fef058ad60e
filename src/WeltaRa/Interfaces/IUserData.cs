namespace WeltaRa.Interfaces
{
    /// <summary>
    /// The signed-in user's company, project and test.
    /// </summary>
    public interface IUserData
    {
        int CompanyId { get; set; }
        string CompanyName { get; set; }
        int ProjectId { get; set; }
        int UserId { get; set; }
        string UserName { get; set; }
        string UserEmail { get; set; }
        int TestId { get; set; }
    }
}
