namespace AntiSpamOutlookAddin
{
    /// <summary>
    /// One row of ManageSendersForm's grids, bound through the emailId column.
    /// </summary>
    public class Email
    {
        public Email(string emailId)
        {
            this.emailId = emailId;
        }

        public string emailId { get; set; }
    }
}
