/*
 * Writes an issue's description and an optional labor-time note as note records through the note
 * repository. Each method builds a Note for the given issue, reads the rich-text application
 * parameter to set its format and attributes it to the initiating user. Problems come back as an
 * Error entry in a ServiceLayerResponse instead of an exception. A description carries zero time
 * and the SQL minimum date as start and stop, while an ordinary note is dated today and carries
 * any labor time from the request.
 */
using System.Data.SqlTypes;
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Notes;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Create;

public class IssueNoteSaveInteractor : IIssueNoteSaveInteractor
{
    private readonly ILogger<IssueNoteSaveInteractor> _logger;
    private readonly ICachedParametersRepository _parameterInteractor;
    private readonly INoteRepository _noteRepository;

    public IssueNoteSaveInteractor(
        ILogger<IssueNoteSaveInteractor> logger,
        INoteRepository noteRepository,
        ICachedParametersRepository parameterInteractor)
    {
        _logger = logger;
        _noteRepository = noteRepository;
        _parameterInteractor = parameterInteractor;
    }

    public async Task<ServiceLayerResponse> SaveDescription(int issueIid, CreateIssue request, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();
        try
        {
            // Checked before any repository or parameter call, so an empty description or an id of
            // 0 or less writes nothing and returns the same message.
            if (request.Description.IsNullOrEmpty() || issueIid <= 0)
            {
                return response.AddInfo<Error>("Invalid Request: Issue Number or Description cannot be empty.");
            }

            // The start and stop dates use SqlDateTime.MinValue because DateTime.MinValue lies
            // before the earliest date a SQL Server datetime column accepts.
            await _noteRepository.Create(new Note()
            {
                IssueNumber = issueIid,
                IsPrivate = false,
                IsDescription = true,
                IsRichText = await _parameterInteractor.GetParameterValueAsBool(Globals.ApplicationParameter.UseRichText),
                CreatedDate = DateTime.Now,
                CreatedBy = initiatingUser.Id,
                NoteText = request.Description,
                NoteTime = 0.0000,
                StartDate = SqlDateTime.MinValue.Value,
                StopDate = SqlDateTime.MinValue.Value
            }, initiatingUser.Id);

            return response;
        }
        catch (Exception e)
        {
            // A failure anywhere, including the rich-text parameter lookup, is logged with its
            // exception and reported as an Error, so callers check the response rather than catch.
            _logger.LogError(e, "Error saving issue description");
            return response.AddInfo<Error>("Error saving issue description");
        }
    }

    /// <summary>
    /// Unlike SaveDescription, this accepts a request without a note: a null Note becomes the fixed
    /// system text, so a request with only labor time still produces a record.
    /// </summary>
    public async Task<ServiceLayerResponse> SaveNote(int issueIid, CreateIssue request, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();
        try
        {
            if (issueIid <= 0)
            {
                return response.AddInfo<Error>("Invalid Issue Number.");
            }

            // Without LaborTime, ContractId falls back to 0 and NoteTime to null. For example,
            // CalculatedDays 0.5 on ContractId 7 gives a note of 0.5 days on contract 7, starting
            // and stopping today.
            await _noteRepository.Create(new Note()
            {
                IssueNumber = issueIid,
                ContractId = request.LaborTime?.ContractId ?? 0,
                IsPrivate = false,
                IsDescription = false,
                IsRichText = await _parameterInteractor.GetParameterValueAsBool(Globals.ApplicationParameter.UseRichText),
                CreatedDate = DateTime.Now,
                CreatedBy = initiatingUser.Id,
                NoteText = request.Note ?? "Time value entered by system.",
                NoteTime = request.LaborTime?.CalculatedDays,
                StartDate = DateTime.Now.Date,    
                StopDate = DateTime.Now.Date
            }, initiatingUser.Id);

            return response;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error saving note");
            return response.AddInfo<Error>("Error saving note");
        }
    }
}
