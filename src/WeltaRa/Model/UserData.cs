using WeltaRa.Interfaces;

namespace WeltaRa.Model
{
    public class UserData : IUserData
    {
        public int CompanyId { get; set; }
        public string CompanyName { get; set; }
        public int ProjectId { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public int TestId { get; set; }
    }
}
