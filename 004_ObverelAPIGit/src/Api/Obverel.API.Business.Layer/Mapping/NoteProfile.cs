/*
 * Maps Note entities to ReadNoteDTO and back. It translates the four differently named fields
 * (IssueNbr, NotePrivate and the two note dates), and AutoMapper's name convention carries the
 * other same-named members. The reverse map ignores entity-only fields, so a DTO never writes
 * values into them.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.NoteModels;
using Obverel.DataModels.DTOs;
using ObveRel.Common;

namespace Obverel.DataModels
{
    class NoteProfile : Profile
    {
        public NoteProfile()
        {
            // Metadata and ExtensionData exist only on the DTO and are left unset. As an example,
            // a Note with IssueNbr 7 and NotePrivate true yields a DTO with IssueNumber 7 and
            // IsPrivate true.
            CreateMap<Note, ReadNoteDTO>()
                .ForMember(dto => dto.IssueNumber, note => { note.MapFrom(x => x.IssueNbr); })
                .ForMember(dto => dto.IsPrivate, note => { note.MapFrom(x => x.NotePrivate); })
                .ForMember(dto => dto.CreatedDate, note => { note.MapFrom(x => x.NoteCreatedDate); })
                .ForMember(dto => dto.ModifiedDate, note => { note.MapFrom(x => x.NoteModifiedDate); })
                .ForMember(dto => dto.Metadata, note => { note.Ignore(); })
                .ForMember(dto => dto.ExtensionData, note => { note.Ignore(); })
                   ;

            // Mapping a DTO onto an already loaded Note leaves the ignored timing, contract,
            // billing and ObjectState fields with their stored values. Mapping into a new Note
            // leaves them at their type defaults.
            CreateMap<ReadNoteDTO, Note>()
                .ForMember(note => note.FirstNote, dto => { dto.Ignore(); })
                .ForMember(note => note.DatabaseID, dto => { dto.Ignore(); })
                .ForMember(note => note.StartDate, dto => { dto.Ignore(); })
                .ForMember(note => note.StartTime, dto => { dto.Ignore(); })
                .ForMember(note => note.StopDate, dto => { dto.Ignore(); })
                .ForMember(note => note.StopTime, dto => { dto.Ignore(); })
                .ForMember(note => note.NoteTime, dto => { dto.Ignore(); })
                .ForMember(note => note.ContractID, dto => { dto.Ignore(); })
                .ForMember(note => note.bill_ProductServiceID, dto => { dto.Ignore(); })
                .ForMember(note => note.bill_Quantity, dto => { dto.Ignore(); })
                .ForMember(note => note.bill_Status, dto => { dto.Ignore(); })
                .ForMember(note => note.bill_ParentNoteID, dto => { dto.Ignore(); })
                .ForMember(note => note.bill_InvoiceRef, dto => { dto.Ignore(); })
                .ForMember(note => note.ObjectState, dto => { dto.Ignore(); })
                .ForMember(note => note.IssueNbr, dto => { dto.MapFrom(x => x.IssueNumber); })
                .ForMember(note => note.NotePrivate, dto => { dto.MapFrom(x => x.IsPrivate); })
                .ForMember(note => note.NoteCreatedDate, dto => { dto.MapFrom(x => x.CreatedDate); })
                .ForMember(note => note.NoteModifiedDate, dto => { dto.MapFrom(x => x.ModifiedDate); })
                   ;

        }
    }
}
