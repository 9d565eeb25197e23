/*
 * Builds, once per process, the Microsoft dependency-injection service collection that wires this
 * API's data access, query, business, logging and password services. RegisterTypes fills it layer
 * by layer: logging, then a scoped data context with its unit of work and connection, then generic
 * and named repositories. After those come per-entity query and business dependency containers
 * with their data-model builders, the operations built on them, the OWIN context, password
 * services, AutoMapper profiles and FluentValidation validators. The entries added directly here
 * are scoped, and most use factory lambdas, so nothing is constructed while registering. At
 * resolve time the chain runs from an operations interface to its dependency container, then to
 * the entity repository, and finally to the unit of work and the single data context of that
 * scope. Because resolution is lazy, the order of the Register calls matters only where one
 * service type is added twice.
 */
using System;
using System.Web;

namespace Obverel.API.Core.IoC
{
    using AutoMapper;
    using Obverel.API.BusinessLayer;
    using Obverel.API.BusinessLayer.DataModelBuilder;
    using Obverel.API.BusinessLayer.Operations;
    using Obverel.API.Core.Authentication;
    using Obverel.API.Data.Models.Infrastructure;
    using Obverel.API.Data.Models.Infrastructure.Interfaces;
    using Obverel.API.Data.Models.Models;
    using Obverel.API.Data.Models.Models.AttachmentModels;
    using Obverel.API.Data.Models.Models.CauseModels;
    using Obverel.API.Data.Models.Models.ClassModels;
    using Obverel.API.Data.Models.Models.DepartmentModels;
    using Obverel.API.Data.Models.Models.IssueModels;
    using Obverel.API.Data.Models.Models.IssueSubTypeModels;
    using Obverel.API.Data.Models.Models.IssueTypeModels;
    using Obverel.API.Data.Models.Models.LocationModels;
    using Obverel.API.Data.Models.Models.MenuItemModels;
    using Obverel.API.Data.Models.Models.NoteModels;
    using Obverel.API.Data.Models.Models.OrganizationModels;
    using Obverel.API.Data.Models.Models.Parameters;
    using Obverel.API.Data.Models.Models.PriorityModels;
    using Obverel.API.Data.Models.Models.ProjectModels;
    using Obverel.API.Data.Models.Models.ServiceLevelModels;
    using Obverel.API.Data.Models.Models.ServiceLevelAgreementModels;
    using Obverel.API.Data.Models.Models.ServiceLevelSeverityModels;
    using Obverel.API.Data.Models.Models.ServiceLevelTermModels;
    using Obverel.API.Data.Models.Models.SubStatusModels;
    using Obverel.API.Data.Models.Models.TimeZoneModels;
    using Obverel.API.Data.Models.Models.UserDefinedFieldModels;
    using Obverel.API.Data.Models.Models.UserModels;
    using Obverel.API.Data.Models.Repository;
    using Obverel.BusinessLogic;
    using Obverel.DataModels;
    using Obverel.DataModels.DTOs;
    using Obverel.Domain.Business.ActiveDirectory.Dispatchers;
    using Obverel.Domain.Business.Authentication.Passwords;
    using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
    using Obverel.Domain.Business.Authorization.Interfaces;
    using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
    using Obverel.Domain.Business.IssueHub.Interfaces;
    using Obverel.Domain.Business.Licensing;
    using Obverel.Domain.Business.Licensing.Interfaces;
    using Obverel.Domain.Business.Notifications.Interfaces;
    using Obverel.Domain.Business.Passwords.Interfaces;
    using Obverel.Domain.Business.Users.Interfaces;
    using Obverel.Domain.Business.Visibility.Interfaces;
    using Obverel.Domain.Common.Infrastructure.Caching;
    using Obverel.Domain.Common.Interactors;
    using Obverel.Domain.Common.Translation.Interfaces;
    using Obverel.Domain.DataAccess;
    using Obverel.Domain.DataAccess.Repository;
    using Obverel.Domain.DataAccess.Repository.Interfaces;
    using Obverel.Domain.DataAccess.Repository.IssueHub;
    using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
    using Obverel.Domain.DataAccess.Repository.Notifications;
    using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
    using Obverel.Domain.DataAccess.Repository.Organizations;
    using Obverel.Domain.DataAccess.Repository.Regions;
    using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;
    using Obverel.Domain.DataAccess.Repository.SpecialFunctions;
    using Obverel.Domain.DataAccess.Repository.SpecialFunctions.interfaces;
    using Obverel.Domain.DataAccess.Repository.Users;
    using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
    using Obverel.Domain.DataAccess.Repository.Visibility;
    using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
    using Obverel.Domain.DataAccess.Repository.Projects;
    using Obverel.Domain.DataAccess.Repository.Projects.Interfaces;
    using ObveRel.Logging;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Microsoft.Owin;
    using NLog.Extensions.Logging;
    using Obverel.Domain.Business.Passwords;

    using FluentValidation;
    using System.Data.Entity.Infrastructure.Interception;
    using Obverel.Domain.Business.FilterValidators;
    using System.Linq;
    using System.Diagnostics;
    using System.Reflection;

    /// <summary>
    /// Static entry point whose registration helpers are all private; GetConfiguredContainer is the
    /// only public member.
    /// </summary>
    public static class UnityConfiguration
    {

        /// <summary>
        /// Holds the collection behind a Lazy, so RegisterTypes runs on the first
        /// GetConfiguredContainer call and not at type load. The default Lazy mode lets only one
        /// thread run the factory and hands every caller the same instance. If the factory throws,
        /// that exception is cached and rethrown on each later access.
        /// </summary>
        private static readonly Lazy<IServiceCollection> _lazyIntializedUnityContainer = new Lazy<IServiceCollection>(() =>
        {
            // A fresh collection that is returned unbuilt, so callers must build a service
            // provider from it before anything can be resolved.
            ServiceCollection services = new ServiceCollection();

            RegisterTypes(services);

            return services;
        }
        );

        #region API Hosting-Related IoC Configuration Methods
        #region Helper-Methods
        /// <summary>
        /// Registers the <see cref="Repository{T}"/> type for the specified entity in the <see cref="IServiceCollection"/>.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="unityContainer"></param>
        private static void RegisterRepositoryType<TEntity>(IServiceCollection unityContainer) where TEntity : Entity
        {
            // Maps IRepositoryAsync<TEntity> to Repository<TEntity> through an explicit factory,
            // so the constructor arguments are chosen here and not by the container. All three
            // arguments come from the same scope, so every repository resolved in one scope shares
            // one UnitOfWork and therefore one DataContext. Resolution throws
            // InvalidOperationException if IUnitOfWorkAsync or IDbCommandInterceptor has no
            // registration.
            unityContainer.AddScoped<Data.Models.Infrastructure.Interfaces.IRepositoryAsync<TEntity>, Data.Models.Repository.Repository<TEntity>>(x => {
                IUnitOfWorkAsync unitOfWork = x.GetRequiredService<IUnitOfWorkAsync>();
                IDbCommandInterceptor dbCommandInterceptor = x.GetRequiredService<IDbCommandInterceptor>();
                // The logger comes from the open generic ILogger<> that AddLogging registers, so
                // each entity's repository logs under its own category.
                ILogger<Repository<TEntity>> logger = x.GetRequiredService<ILogger<Repository<TEntity>>>();
                return new Repository<TEntity>(unitOfWork, dbCommandInterceptor, logger);
                }
            );
        }

        /// <summary>
        /// <para>
        /// This function allows the creation of content-appropriate injection factories to create <see cref="BusinessLayerOperations{T, T1}"/>
        /// instances based on the supplied returned generic <see cref="BusinessLayerOperations{T, T1}"/> ...
        /// </para>
        /// </summary>
        /// <typeparam name="TEntityModel"></typeparam>
        /// <typeparam name="TDataModel"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="businessOperationsBuilderFunc"></param>
        /// <returns></returns>
        private static Func<IServiceProvider, TResult> GenerateBusinessOperationsInjectionFactory<TEntityModel, TDataModel, TResult>(
            Func<IBusinessOperationsDependencyContainer<TEntityModel, TDataModel>, TResult> businessOperationsBuilderFunc)
                where TEntityModel : Entity
                where TDataModel : DTOBase
                where TResult : BusinessLayerOperations<TEntityModel, TDataModel> => x =>
                {
                    // Runs when the operations interface is first resolved in a scope. It fetches
                    // the business dependency container registered for exactly this entity/DTO
                    // pair, then lets the caller's lambda construct the operations object. For
                    // example, Attachment with ReadAttachmentDTO resolves
                    // IBusinessOperationsDependencyContainer<Attachment, ReadAttachmentDTO>, which
                    // is added in RegisterBusinessOperationsDependencyContainerTypes; a pair with
                    // no such entry makes GetRequiredService throw InvalidOperationException.
                    var businessOperationsDependencyContainer = x.GetRequiredService<IBusinessOperationsDependencyContainer<TEntityModel, TDataModel>>();

                    return businessOperationsBuilderFunc(businessOperationsDependencyContainer);
                };

        /// <summary>
        /// Overload for operations whose constructors need more than the dependency container: the
        /// builder also receives the scope's IServiceProvider so it can resolve the extra services.
        /// The compiler picks this overload when the lambda takes two parameters, as in the Project
        /// and User registrations.
        /// </summary>
        private static Func<IServiceProvider, TResult> GenerateBusinessOperationsInjectionFactory<TEntityModel, TDataModel, TResult>(
            Func<IBusinessOperationsDependencyContainer<TEntityModel, TDataModel>, IServiceProvider, TResult> businessOperationsBuilderFunc)
                where TEntityModel : Entity
                where TDataModel : DTOBase
                where TResult : BusinessLayerOperations<TEntityModel, TDataModel> => x =>
                {
                    var businessOperationsDependencyContainer =
                        x.GetRequiredService<IBusinessOperationsDependencyContainer<TEntityModel, TDataModel>>();

                    // Passing x, the scope's provider, means that scoped services the builder
                    // resolves are the same instances the dependency container's own graph
                    // received in this scope.
                    return businessOperationsBuilderFunc(businessOperationsDependencyContainer, x);
                };
        #endregion

        /// <summary>
        /// Registers each business operations interface against a factory from
        /// GenerateBusinessOperationsInjectionFactory. The delegate returns the concrete operations
        /// class, and Func covariance lets it stand where a factory for the interface is expected,
        /// so each concrete class must implement the interface it is registered under or the line
        /// does not compile. Every entity/DTO pair used here has a matching entry in
        /// RegisterBusinessOperationsDependencyContainerTypes, so adding an operation means adding
        /// both.
        /// </summary>
        private static void RegisterBusinessOperationsTypes(IServiceCollection unityContainer)
        {
            unityContainer.AddScoped<IAttachmentBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<Attachment, ReadAttachmentDTO, AttachmentOperations>(businessOperationsDependencyContainer => new AttachmentOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<ICauseBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<Cause, ReadCauseDTO, CauseOperations>(businessOperationsDependencyContainer => new CauseOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IClassBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<Class, ReadClassDTO, ClassOperations>(businessOperationsDependencyContainer => new ClassOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IDepartmentBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<Department, ReadDepartmentDTO, DepartmentOperations>(businessOperationsDependencyContainer => new DepartmentOperations(businessOperationsDependencyContainer)));


            unityContainer.AddScoped<IIssueTypeBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<IssueType, ReadIssueTypeDTO, IssueTypeOperations>(businessOperationsDependencyContainer => new IssueTypeOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IIssueSubTypeBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<IssueSubType, ReadIssueSubTypeDTO, IssueSubTypeOperations>(businessOperationsDependencyContainer => new IssueSubTypeOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IIssueSubType2BusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<IssueSubType2, ReadIssueSubType2DTO, IssueSubType2Operations>(businessOperationsDependencyContainer => new IssueSubType2Operations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IIssueSubType3BusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<IssueSubType3, ReadIssueSubType3DTO, IssueSubType3Operations>(businessOperationsDependencyContainer => new IssueSubType3Operations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IIssueSubType4BusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<IssueSubType4, ReadIssueSubType4DTO, IssueSubType4Operations>(businessOperationsDependencyContainer => new IssueSubType4Operations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IOrganizationBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<Organization, ReadOrganizationDTO, OrganizationOperations>(businessOperationsDependencyContainer => new OrganizationOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<ILocationBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<Location, ReadLocationDTO, LocationOperations>(businessOperationsDependencyContainer => new LocationOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IMenuItemBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<MenuItem, ReadMenuItemDTO, MenuItemOperations>(businessOperationsDependencyContainer => new MenuItemOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<INoteBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<Note, ReadNoteDTO, NoteOperations>(businessOperationsDependencyContainer => new NoteOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IPriorityBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<Priority, ReadPriorityDTO, PriorityOperations>(businessOperationsDependencyContainer => new PriorityOperations(businessOperationsDependencyContainer)));

            // Project uses the two-parameter overload to pass in IProjectRepository, which
            // RegisterRepositoryTypes maps to ProjectRepository.
            unityContainer.AddScoped<IProjectBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<Project, ReadProjectDTO, ProjectOperations>(
                (businessOperationsDependencyContainer, x) => new ProjectOperations(businessOperationsDependencyContainer, x.GetRequiredService<IProjectRepository>())));

            unityContainer.AddScoped<IServiceLevelBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<ServiceLevel, ReadServiceLevelDTO, ServiceLevelOperations>(businessOperationsDependencyContainer => new ServiceLevelOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IServiceLevelAgreementBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<ServiceLevelAgreement, ReadServiceLevelAgreementDTO, ServiceLevelAgreementOperations>(businessOperationsDependencyContainer => new ServiceLevelAgreementOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IServiceLevelSeverityBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<ServiceLevelSeverity, ReadServiceLevelSeverityDTO, ServiceLevelSeverityOperations>(businessOperationsDependencyContainer => new ServiceLevelSeverityOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<IServiceLevelTermBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<ServiceLevelTerm, ReadServiceLevelTermDTO, ServiceLevelTermOperations>(businessOperationsDependencyContainer => new ServiceLevelTermOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<ISubStatusBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<SubStatus, ReadSubStatusDTO, SubStatusOperations>(businessOperationsDependencyContainer => new SubStatusOperations(businessOperationsDependencyContainer)));

            unityContainer.AddScoped<ITimeZoneBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<TimeZone, ReadTimeZoneDTO, TimeZoneOperations>(businessOperationsDependencyContainer => new TimeZoneOperations(businessOperationsDependencyContainer)));

            // These operations work on the UDField entity with ReadUserDefinedFieldTypeDTO, the
            // same pair that the UDField business dependency container is registered with.
            unityContainer.AddScoped<IUserDefinedFieldTypeBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<UDField, ReadUserDefinedFieldTypeDTO, UserDefinedFieldTypeOperations>(businessOperationsDependencyContainer => new UserDefinedFieldTypeOperations(businessOperationsDependencyContainer)));

            // User operations also receive the password complexity validator and the password
            // manager from RegisterDomainAuthenticationTypes. Both are scoped, and the validator
            // itself resolves IPasswordManager, so the operations object and the validator share
            // one manager instance per scope.
            unityContainer.AddScoped<IUserBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<User, ReadUserDTO, UserOperations>(
                (businessOperationsDependencyContainer, x) => new UserOperations(businessOperationsDependencyContainer,
                x.GetRequiredService<Domain.Business.Authentication.Passwords.Interfaces.IPasswordComplexityValidator>(), x.GetRequiredService<Domain.Business.Authentication.Passwords.Interfaces.IPasswordManager>())));

            unityContainer.AddScoped<IUserTypeBusinessLayerOperationsAsync>(GenerateBusinessOperationsInjectionFactory<UserType, ReadUserTypeDTO, UserTypeOperations>(businessOperationsDependencyContainer => new UserTypeOperations(businessOperationsDependencyContainer)));
        }

        private static void RegisterOWINComponents(IServiceCollection unityContainer)
        {
            // The OWIN context is read from the current System.Web request when it is first
            // resolved in a scope, so it is only available while HttpContext.Current is set, as on
            // a request thread. That value is then reused for the rest of the scope.
            unityContainer.AddScoped<Microsoft.Owin.IOwinContext>(x => {
                return HttpContext.Current.GetOwinContext();
            });
        }

        /// <summary>
        /// Registers the database command interceptor given to each Repository&lt;TEntity&gt; and
        /// sets up Microsoft logging with NLog as its provider.
        /// </summary>
        private static void RegisterLoggingComponents(IServiceCollection unityContainer)
        {
            // One LoggingDbCommandInterceptor per scope, shared by every generic repository
            // created in that scope.
            unityContainer.AddScoped<IDbCommandInterceptor, LoggingDbCommandInterceptor>();
            // SetMinimumLevel(Trace) lets every level through the Microsoft logging filter, so
            // which messages are actually written is decided by NLog's own rules.
            unityContainer.AddLogging(lb => { lb.SetMinimumLevel(LogLevel.Trace).AddNLog(); });
        }

        /// <summary>
        /// Registers the generic repository for each entity, then the named repositories and
        /// interactors. The generic entries must cover every entity used by the query and business
        /// dependency containers, because their factories call
        /// GetRequiredService&lt;IRepositoryAsync&lt;TEntity&gt;&gt;. They must also cover
        /// Organization and OrganizationsUserDef1 to 5, which the Location and Organization
        /// data-model builders resolve.
        /// </summary>
        private static void RegisterRepositoryTypes(IServiceCollection unityContainer)
        {
            RegisterRepositoryType<Attachment>(unityContainer);
            RegisterRepositoryType<Cause>(unityContainer);
            RegisterRepositoryType<Class>(unityContainer);
            RegisterRepositoryType<Department>(unityContainer);
            RegisterRepositoryType<Issue>(unityContainer);
            RegisterRepositoryType<IssueSubType>(unityContainer);
            RegisterRepositoryType<IssueSubType2>(unityContainer);
            RegisterRepositoryType<IssueSubType3>(unityContainer);
            RegisterRepositoryType<IssueSubType4>(unityContainer);
            RegisterRepositoryType<IssueType>(unityContainer);
            RegisterRepositoryType<Location>(unityContainer);
            RegisterRepositoryType<MenuItem>(unityContainer);
            RegisterRepositoryType<Note>(unityContainer);
            RegisterRepositoryType<Organization>(unityContainer);
            RegisterRepositoryType<Parameter>(unityContainer);
            RegisterRepositoryType<Priority>(unityContainer);
            RegisterRepositoryType<Project>(unityContainer);
            RegisterRepositoryType<ServiceLevel>(unityContainer);
            RegisterRepositoryType<ServiceLevelAgreement>(unityContainer);
            RegisterRepositoryType<ServiceLevelSeverity>(unityContainer);
            RegisterRepositoryType<ServiceLevelTerm>(unityContainer);
            RegisterRepositoryType<SubStatus>(unityContainer);
            RegisterRepositoryType<TimeZone>(unityContainer);
            RegisterRepositoryType<UDField>(unityContainer);
            RegisterRepositoryType<User>(unityContainer);
            RegisterRepositoryType<UserType>(unityContainer);
            // These five repositories are handed to OrganizationDataModelBuilder in
            // RegisterBusinessOperationsDependencyContainerTypes.
            RegisterRepositoryType<OrganizationsUserDef1>(unityContainer);
            RegisterRepositoryType<OrganizationsUserDef2>(unityContainer);
            RegisterRepositoryType<OrganizationsUserDef3>(unityContainer);
            RegisterRepositoryType<OrganizationsUserDef4>(unityContainer);
            RegisterRepositoryType<OrganizationsUserDef5>(unityContainer);
            // Named repositories and interactors are mapped by type only. The container chooses
            // each constructor and resolves its parameters from this collection at resolve time,
            // one instance per scope.
            unityContainer.AddScoped<IUserPasswordRepository, UserPasswordRepository>();
            unityContainer.AddScoped<IEmailNotificationRepository, EmailNotificationRepository>();
            unityContainer.AddScoped<IRegionsRepository, RegionsRepository>();
            unityContainer.AddScoped<IProjectRepository, ProjectRepository>();
            unityContainer.AddScoped<IUserSessionRepository, UserSessionRepository>();
            unityContainer.AddScoped<ICacheManager, CacheManager>();
            unityContainer.AddScoped<IUserAndOrgVisibilityWrapper, UserAndOrgVisibilityWrapper>();
            unityContainer.AddScoped<IDateInteractor, DateInteractor>();
            unityContainer.AddScoped<ICachedLicenseComplianceDetailsInteractor, CachedLicenseComplianceDetailsInteractor>();
            // Both license compliance interactors are scoped, so the cached one and the uncached
            // one are created anew for each scope.
            unityContainer.AddScoped<ILicenseComplianceDetailsInteractor, LicenseComplianceDetailsInteractor>();
            unityContainer.AddScoped<IGroupRepository, GroupRepository>();
            unityContainer.AddScoped<IIssueHubSortsRepository, IssueHubSortsRepository>();
            unityContainer.AddScoped<IRestrictionsRepository, RestrictionsRepository>();
            unityContainer.AddScoped<ICalendarRepository, CalendarRepository>();
            unityContainer.AddScoped<IIssueHubTabs, Domain.Business.IssueHub.IssueHubTabs>();
            unityContainer.AddScoped<IOrganizationMembershipRepository, OrganizationMembershipRepository>();
            unityContainer.AddScoped<IPermissionsRepository, PermissionsRepository>();
            unityContainer.AddScoped<ICacheInteractor, CacheInteractor>();
            unityContainer.AddScoped<ICachedParametersRepository, CachedParametersRepository>();
            unityContainer.AddScoped<IParametersRepository, ParametersRepository>();
            unityContainer.AddScoped<ILocationsRepository, LocationsRepository>();
            unityContainer.AddScoped<IDepartmentRepository, DepartmentRepository>();
            unityContainer.AddScoped<IIssueHubTabsRepository, IssueHubTabsRepository>();
        }

        /// <summary>
        /// Builds the query dependency container for one entity from the scope's generic
        /// repository, the current user execution context and the application license.
        /// </summary>
        private static void RegisterEntityQueryOperationsDependencyContainerType<TEntity>(IServiceCollection unityContainer) where TEntity : Entity
        {
            // The concrete container is built by hand because two of its three arguments are not
            // in the collection; they are read from static members.
            unityContainer.AddScoped<IEntityQueryOperationsDependencyContainer<TEntity>, EntityQueryOperationsDependencyContainer<TEntity>>(x =>
            {
                var repository = x.GetRequiredService<IRepositoryAsync<TEntity>>();
                // Both static values are read when the container is first resolved in a scope, not
                // at registration, and the scope keeps that snapshot for every later resolve.
                var executionContext = UserExecutionContextManager.CurrentUserExecutionContext;
                // The license here comes from APILicensingMiddleware's static member, whereas the
                // business dependency containers resolve IApplicationLicense from the collection.
                var applicationLicense = APILicensingMiddleware.ApplicationLicense;

                return new EntityQueryOperationsDependencyContainer<TEntity>(repository, executionContext, applicationLicense);
            });
        }

        /// <summary>
        /// <para>
        /// This function encapsulates the logic for the registering each entity-bound
        /// <see cref="EntityQueryOperationsDependencyContainer{TEntity}"/> ...
        /// </para>
        /// </summary>
        /// <param name="unityContainer"></param>
        private static void RegisterEntityQueryOperationsDependencyContainerTypes(IServiceCollection unityContainer)
        {
            // The twenty entity types listed here are the same ones
            // RegisterEntityQueryOperationsTypes registers, since each EntityQueryOperations
            // factory resolves the container for its entity.
            RegisterEntityQueryOperationsDependencyContainerType<Cause>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<Class>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<Department>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<IssueType>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<IssueSubType>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<IssueSubType2>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<IssueSubType3>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<IssueSubType4>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<MenuItem>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<Organization>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<Priority>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<Project>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<ServiceLevel>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<ServiceLevelAgreement>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<ServiceLevelSeverity>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<ServiceLevelTerm>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<SubStatus>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<TimeZone>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<UDField>(unityContainer);
            RegisterEntityQueryOperationsDependencyContainerType<UserType>(unityContainer);
        }

        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <typeparam name="TEntityID"></typeparam>
        /// <param name="unityContainer"></param>
        private static void RegisterEntityQueryOperationsType<TEntity, TEntityID, TEntityDTO>(IServiceCollection unityContainer)
            where TEntity : Entity where TEntityDTO : DTOBase
        {
            // The query operations are built from the entity's dependency container alone.
            // TEntityID and TEntityDTO only select the closed generic type, so
            // IEntityQueryOperations<Cause, int, ReadCauseDTO> is a separate registration from any
            // other ID or DTO combination.
            unityContainer.AddScoped<IEntityQueryOperations<TEntity, TEntityID, TEntityDTO>, EntityQueryOperations<TEntity, TEntityID, TEntityDTO>>(
                x => new EntityQueryOperations<TEntity, TEntityID, TEntityDTO>(x.GetRequiredService<IEntityQueryOperationsDependencyContainer<TEntity>>())
                );
        }

        /// <summary>
        ///  <para>
        /// This function encapsulates the logic for the registering each entity-bound
        /// <see cref="EntityQueryOperations{TEntity, TEntityID, TEntityDTO}"/> ...
        /// </para>
        /// </summary>
        /// <param name="unityContainer"></param>
        private static void RegisterEntityQueryOperationsTypes(IServiceCollection unityContainer)
        {
            // Every entity here uses int as its ID type, so a request for, say,
            // IEntityQueryOperations<Cause, long, ReadCauseDTO> finds no registration.
            RegisterEntityQueryOperationsType<Cause, int, ReadCauseDTO>(unityContainer);
            RegisterEntityQueryOperationsType<Class, int, ReadClassDTO>(unityContainer);
            RegisterEntityQueryOperationsType<Department, int, ReadDepartmentDTO>(unityContainer);
            RegisterEntityQueryOperationsType<IssueType, int, ReadIssueTypeDTO>(unityContainer);
            RegisterEntityQueryOperationsType<IssueSubType, int, ReadIssueSubTypeDTO>(unityContainer);
            RegisterEntityQueryOperationsType<IssueSubType2, int, ReadIssueSubType2DTO>(unityContainer);
            RegisterEntityQueryOperationsType<IssueSubType3, int, ReadIssueSubType3DTO>(unityContainer);
            RegisterEntityQueryOperationsType<IssueSubType4, int, ReadIssueSubType4DTO>(unityContainer);
            RegisterEntityQueryOperationsType<MenuItem, int, ReadMenuItemDTO>(unityContainer);
            RegisterEntityQueryOperationsType<Organization, int, ReadOrganizationDTO>(unityContainer);
            RegisterEntityQueryOperationsType<Priority, int, ReadPriorityDTO>(unityContainer);
            RegisterEntityQueryOperationsType<Project, int, ReadProjectDTO>(unityContainer);
            RegisterEntityQueryOperationsType<ServiceLevel, int, ReadServiceLevelDTO>(unityContainer);
            RegisterEntityQueryOperationsType<ServiceLevelAgreement, int, ReadServiceLevelAgreementDTO>(unityContainer);
            RegisterEntityQueryOperationsType<ServiceLevelSeverity, int, ReadServiceLevelSeverityDTO>(unityContainer);
            RegisterEntityQueryOperationsType<ServiceLevelTerm, int, ReadServiceLevelTermDTO>(unityContainer);
            RegisterEntityQueryOperationsType<SubStatus, int, ReadSubStatusDTO>(unityContainer);
            RegisterEntityQueryOperationsType<TimeZone, int, ReadTimeZoneDTO>(unityContainer);
            RegisterEntityQueryOperationsType<UDField, int, ReadUserDefinedFieldTypeDTO>(unityContainer);
            RegisterEntityQueryOperationsType<UserType, int, ReadUserTypeDTO>(unityContainer);
        }
        /// <summary>
        /// Registers the type.
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <typeparam name="TDataModel"></typeparam>
        /// <param name="unityContainer"></param>
        private static void RegisterBusinessOperationsDependencyContainerType<TEntity, TDataModel>(IServiceCollection unityContainer,
            Func<IDataModelBuilderDependencyContainer<TEntity>, IServiceProvider, IDataModelBuilderAsync<TDataModel, TEntity>> dataModelBuilderFunc)
            where TEntity : Entity where TDataModel : DTOBase
        {
            // Registers the business dependency container for one entity/DTO pair. The caller's
            // dataModelBuilderFunc supplies the data-model builder, which lets each entity pass
            // its own extra repositories to its builder.
            unityContainer.AddScoped<
                IBusinessOperationsDependencyContainer<TEntity, TDataModel>,
                BusinessOperationsDependencyContainer<TEntity, TDataModel>>(x => {
                    // Read once per scope when the container is first resolved. The same context
                    // object then goes to both the builder's container and the business container.
                    var executionContext = UserExecutionContextManager.CurrentUserExecutionContext;
                    // Resolved from the collection, which gives the scoped ApplicationLicense
                    // registered below; both containers built here share that instance.
                    var applicationLicense = x.GetRequiredService<IApplicationLicense>();

                    // The data-model builder gets its own DataModelBuilderDependencyContainer
                    // built from the same repository, context and license.
                    // GetRequiredService<IRepositoryAsync<TEntity>> is called twice, but scoped
                    // resolution returns one instance, so the builder and the business container
                    // work on the same repository and unit of work. IUserInteractor must be
                    // registered, or every business container fails to resolve.
                    return new BusinessOperationsDependencyContainer<TEntity, TDataModel>(
                        dataModelBuilderFunc.Invoke(
                            new DataModelBuilderDependencyContainer<TEntity>(
                                x.GetRequiredService<IRepositoryAsync<TEntity>>(),
                                executionContext,
                                applicationLicense), x
                            ),  //A scoped DataModelBuilderAsync instance returned by the supplied builder function
                        x.GetRequiredService<IRepositoryAsync<TEntity>>(),
                        executionContext,
                        applicationLicense,
                        x.GetRequiredService<IUserInteractor>()
                    );
                }
            );
        }

        /// <summary>
        /// For automatic creation of objects we need an instance of our <see cref="IValidator{Entity}"/> that will find for later
        /// </summary>
        /// <param name="services"></param>
        /// <returns></returns>
        private static IServiceCollection ResolveAllFluentValidators(this IServiceCollection services)
        {
            // Scans the assembly that declares ValidatorsRelativeToExternalFactor for concrete
            // types that implement FluentValidation's non-generic IValidator and have a base
            // class.
            var validators = typeof(ValidatorsRelativeToExternalFactor).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IValidator)) && t.BaseType != null && !t.IsAbstract);
            foreach (var validator in validators)
            {
                //we need to know who is the generic type in order to register its type into the service collection,
                // so lets gather the generic type
                var validatorType = validator.BaseType.GetGenericArguments(); // this <Entity>
                // Each match is registered under IValidator<T>, where T is the first generic
                // argument of its direct base class. For example, FooValidator :
                // AbstractValidator<Foo> has base AbstractValidator<Foo> with arguments [Foo],
                // giving a scoped IValidator<Foo> mapped to FooValidator. A match whose direct
                // base is not generic has no arguments, so indexing [0] throws
                // IndexOutOfRangeException.
                var genericType = typeof(IValidator<>).MakeGenericType(validatorType[0]); // this need to be <IValidator<Entity>
                // If two validators share one T, both are added, and single resolution returns the
                // one added later.
                services.AddScoped(genericType, validator);
            }
            // Returns the same collection so that the call can be chained.
            return services;
        }

        /// <summary>
        /// This function encapsulates the logic for the registering each entity-bound
        /// <see cref="BusinessOperationsDependencyContainer{TEntity, TDataModel}"/> ...
        /// </summary>
        /// <param name="unityContainer"></param>
        private static void RegisterBusinessOperationsDependencyContainerTypes(IServiceCollection unityContainer)
        {
            // Each entry pairs an entity with its read DTO and a lambda that creates its
            // data-model builder. Most builders need only IMapper, which AddAutoMapper in
            // RegisterTypes provides.
            RegisterBusinessOperationsDependencyContainerType<Attachment, ReadAttachmentDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new AttachmentDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<Cause, ReadCauseDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new CauseDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<Class, ReadClassDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new ClassDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<Department, ReadDepartmentDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new DepartmentDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<IssueType, ReadIssueTypeDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new IssueTypeDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<IssueSubType, ReadIssueSubTypeDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new IssueSubTypeDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<IssueSubType2, ReadIssueSubType2DTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new IssueSubType2DataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<IssueSubType3, ReadIssueSubType3DTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new IssueSubType3DataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<IssueSubType4, ReadIssueSubType4DTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new IssueSubType4DataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            // Organization's builder also receives the five OrganizationsUserDef repositories and
            // IUserRepository, all resolved from the same scope as its dependency container.
            RegisterBusinessOperationsDependencyContainerType<Organization, ReadOrganizationDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new OrganizationDataModelBuilder(dataModelBuilderDependencyContainer,
                x.GetRequiredService<IRepositoryAsync<OrganizationsUserDef1>>(),
                x.GetRequiredService<IRepositoryAsync<OrganizationsUserDef2>>(),
                x.GetRequiredService<IRepositoryAsync<OrganizationsUserDef3>>(),
                x.GetRequiredService<IRepositoryAsync<OrganizationsUserDef4>>(),
                x.GetRequiredService<IRepositoryAsync<OrganizationsUserDef5>>(),
                x.GetRequiredService<IUserRepository>(),
                x.GetRequiredService<IMapper>()));
            // Location's builder also reads organizations and regions, so
            // IRepositoryAsync<Organization> and IRegionsRepository must be registered.
            RegisterBusinessOperationsDependencyContainerType<Location, ReadLocationDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new LocationDataModelBuilder(dataModelBuilderDependencyContainer,
                x.GetRequiredService<IRepositoryAsync<Organization>>(),
                x.GetRequiredService<IRegionsRepository>(),
                x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<MenuItem, ReadMenuItemDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new MenuItemDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<Note, ReadNoteDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new NoteDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<Priority, ReadPriorityDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new PriorityDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<Project, ReadProjectDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new ProjectDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<ServiceLevel, ReadServiceLevelDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new ServiceLevelDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<ServiceLevelAgreement, ReadServiceLevelAgreementDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new ServiceLevelAgreementDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<ServiceLevelSeverity, ReadServiceLevelSeverityDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new ServiceLevelSeverityDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<ServiceLevelTerm, ReadServiceLevelTermDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new ServiceLevelTermDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<SubStatus, ReadSubStatusDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new SubStatusDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<TimeZone, ReadTimeZoneDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new TimeZoneDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<UDField, ReadUserDefinedFieldTypeDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new UserDefinedFieldTypeDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<User, ReadUserDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new UserDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));
            RegisterBusinessOperationsDependencyContainerType<UserType, ReadUserTypeDTO>(unityContainer, (dataModelBuilderDependencyContainer, x) => new UserTypeDataModelBuilder(dataModelBuilderDependencyContainer, x.GetRequiredService<IMapper>()));

            // The license that every business dependency container resolves; one
            // ApplicationLicense is created per scope.
            unityContainer.AddScoped<IApplicationLicense, Domain.Business.Licensing.ApplicationLicense>();
            unityContainer.AddScoped<IApplicationLicenseInteractor, ApplicationLicenseInteractor>();
            unityContainer.AddScoped<IContextUserInteractor, Domain.Business.Visibility.ContextUserInteractor>();
            unityContainer.AddScoped<IClaimsAuthorizer, Domain.Business.Authorization.ClaimsAuthorizer>();
            // Every BusinessOperationsDependencyContainer is given IUserInteractor, so all
            // business operations depend on this entry.
            unityContainer.AddScoped<IUserInteractor, Domain.Business.Users.UserInteractor>();
            // IUserRepository is used by the Organization data-model builder and by the password
            // manager and complexity validator.
            unityContainer.AddScoped<IUserRepository, UserRepository>();
            unityContainer.AddScoped<IOrganizationRepository, OrganizationRepository>();
            unityContainer.AddScoped<IProfileChangeNotification, Domain.Business.Notifications.ProfileChangeNotification>();
            unityContainer.AddScoped<ILabelTranslator, Domain.Business.Translation.LabelTranslator>();
            unityContainer.AddScoped<ISpecialFunctionRepository, SpecialFunctionRepository>();
            unityContainer.AddScoped<IApplicationParameterInteractor, ApplicationParameterInteractor>();
            // Each scope gets a TracingInteractor over a new TraceSource named with the simple
            // name of the assembly that holds this code. Trace switches and listeners for it are
            // therefore configured under that name.
            unityContainer.AddScoped<ITracingInteractor>(x => new TracingInteractor(new TraceSource(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name)));
        }


        /// <summary>
        /// Registers the authentication-related types.
        /// </summary>
        /// <param name="unityContainer"></param>
        private static void RegisterDomainAuthenticationTypes(IServiceCollection unityContainer)
        {
            // PasswordManager is built from the hasher factory, the tracing interactor, the
            // password and user repositories and the cached parameters, all registered elsewhere
            // in this class. Registration order does not matter, because nothing is created until
            // the manager is requested.
            unityContainer.AddScoped<Domain.Business.Authentication.Passwords.Interfaces.IPasswordManager>(x => new PasswordManager(x.GetRequiredService<IPasswordHasherFactory>(), x.GetRequiredService<Domain.Common.Interactors.ITracingInteractor>(),
                                x.GetRequiredService<IUserPasswordRepository>(), x.GetRequiredService<Domain.DataAccess.Repository.Interfaces.ICachedParametersRepository>(), x.GetRequiredService<IUserRepository>()));

            // The hasher factory takes no dependencies and is recreated for each scope.
            unityContainer.AddScoped<IPasswordHasherFactory>(x => new PasswordHasherFactory());
            // The complexity validator resolves the same scoped IPasswordManager that
            // UserOperations receives. It uses IParametersRepository, whereas the manager uses the
            // cached parameters repository.
            unityContainer.AddScoped<Domain.Business.Authentication.Passwords.Interfaces.IPasswordComplexityValidator>(x => new PasswordComplexityValidator(x.GetRequiredService<IUserRepository>(),
                x.GetRequiredService<IParametersRepository>(), x.GetRequiredService<Domain.Business.Authentication.Passwords.Interfaces.IPasswordManager>()));
            unityContainer.AddScoped<IPasswordNotification, Domain.Business.Authentication.Passwords.PasswordNotification>();
        }
        /// <summary>
        /// Specifies the All Other IoC Registration Functionality
        /// </summary>
        /// <param name="unityContainer"></param>
        private static void RegisterTypes(IServiceCollection unityContainer)
        {
            // Every registration below is a type mapping or a factory evaluated at resolve time.
            // So the order of these calls matters only for service types added more than once,
            // where single resolution takes the last entry.
            RegisterLoggingComponents(unityContainer);

            // IDbCommandInterceptor is also mapped in RegisterLoggingComponents.
            // GetRequiredService returns this later entry, and a request for
            // IEnumerable<IDbCommandInterceptor> would yield two instances.
            unityContainer.AddScoped<IDbCommandInterceptor, LoggingDbCommandInterceptor>();
            // One DataContext per scope. The unit of work, the IDbConnection below and, through
            // them, every Repository<TEntity> in that scope all use this one context.
            unityContainer.AddScoped<IDataContextAsync>(x => new DataContext());
            unityContainer.AddScoped<IUnitOfWorkAsync>(x =>
            {
                // The unit of work wraps the scope's IDataContextAsync, the same context instance
                // the IDbConnection entry reads.
                return new UnitOfWork(x.GetRequiredService<IDataContextAsync>());
            });

            // Exposes the Entity Framework context's underlying ADO.NET connection. The cast
            // requires the IDataContextAsync instance to also implement IDataContext; otherwise
            // resolving IDbConnection throws InvalidCastException.
            unityContainer.AddScoped<System.Data.IDbConnection>(unity => ((IDataContext)unity.GetRequiredService<IDataContextAsync>()).DbContext.Database.Connection);

            RegisterRepositoryTypes(unityContainer);

            // Query containers depend on the generic repositories registered just above, and the
            // query operations registered next depend on these containers.
            RegisterEntityQueryOperationsDependencyContainerTypes(unityContainer);

            RegisterEntityQueryOperationsTypes(unityContainer);

            // Business containers and their data-model builders, plus the license, user and shared
            // interactors these depend on.
            RegisterBusinessOperationsDependencyContainerTypes(unityContainer);

            // Each business operations factory resolves the container registered in the previous
            // call for its entity/DTO pair.
            RegisterBusinessOperationsTypes(unityContainer);

            RegisterOWINComponents(unityContainer);

            // Password services that UserOperations and the complexity validator resolve.
            RegisterDomainAuthenticationTypes(unityContainer);

            // Scans the assemblies that contain these three marker types for AutoMapper profiles
            // and registers IMapper, which every data-model builder factory resolves.
            unityContainer.AddAutoMapper(typeof(UserSpecificationSetGeneratorDispatcher), typeof(Entity), typeof(IssueProfile));

            // Registers each FluentValidation validator found in the assembly that contains
            // StringFilterValidator.
            unityContainer.AddValidatorsFromAssemblyContaining<StringFilterValidator>();
        }
        #endregion

        /// <summary>
        /// Configured Unity Container.
        /// </summary>
        public static IServiceCollection GetConfiguredContainer()
        {
            // Every call returns the same collection instance, so services a caller adds to it are
            // visible to all later callers. It must be built into a provider, and the scoped
            // services should then be resolved inside a scope.
            return _lazyIntializedUnityContainer.Value;
        }
    }
}
