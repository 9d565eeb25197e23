global using Microsoft.Extensions.Logging;
global using Obverel.Domain.Business.Attachments;
global using Obverel.Domain.Business.Attachments.Interfaces;
global using Obverel.Domain.Common.Infrastructure;
global using Obverel.Services.Email.Common.ExtensionMethods;
global using Obverel.Services.Email.Incoming.Common;
global using Obverel.Domain.Common.ExtensionMethods;
