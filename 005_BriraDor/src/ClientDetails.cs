/*
 * Data class with a client's company name and a board-layout flag.
 */
namespace BriraDor
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class ClientDetails
    {
        /// <summary>
        /// DatabaseGeneratedOption.None means the database makes no value, so ClientId must be set
        /// before insert.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ClientId { get; set; }
        public string CompanyName { get; set; }
        public bool IsCustomLayoutForBoardConfig { get; set; }
    }
}
