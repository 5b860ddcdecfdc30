using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace fennoren.historian.model
{
    public class HistorianEvent
    {
        /// <summary>
        /// Database-assigned and increasing, which key-based paging depends on.
        /// </summary>
        [Key]
        [Required]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EventKey { get; set; }

        [Required]
        public DateTime Date { get; set; }

        /// <summary>
        /// Component id; several events share it, so it is not unique.
        /// </summary>
        [Required]
        public Guid Id { get; set; }

        [Required]
        [StringLength(256)]
        public string SoftwareSource { get; set; }

        /// <summary>
        /// Version strings longer than 20 characters will fail validation on save.
        /// </summary>
        [StringLength(20)]
        public string Version { get; set; }

        [StringLength(256)]
        public string MachineName { get; set; }

        [Required]
        public contract.EventSeverity Severity { get; set; }

        [Required]
        public string Category { get; set; }

        [Required]
        public string Summary { get; set; }

        [Required]
        public string Details { get; set; }
    }
}
