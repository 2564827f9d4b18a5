/*
 * Wraps employee-related server calls: each method builds a request object from its arguments,
 * sends it through ApiClient.Dispatch and returns the response content. Any exception is
 * swallowed, so a null result, or false from DeleteEmployeePhoto, is the only sign of failure.
 * CreateEmployee and UpdateEmployee copy the same fields, strip spaces from awsUserId and turn a
 * null category into an empty string. They then pass any returned awsUserId to the instance's
 * AWSHelper.CreateUser.
 */
using ZenvoLix.API;
using ZenvoLix.API.Requests;
using ZenvoLix.Models;
using ZenvoLix.Models.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenvoLix.Helpers
{
    public class EmployeeHelper
    {
        /// <summary>
        /// Created with each EmployeeHelper, so every instance has its own AWSHelper.
        /// </summary>
        AWSHelper AWSHelper { get; set; } = new AWSHelper();

        public async Task<List<Employee>> GetEmployees()
        {
            var employeeRequest = new GetActiveEmployeesRequest();
            try
            {
                // A null response makes reading Content throw, and the catch below turns that into
                // a null result.
                var response = await ApiClient.Dispatch<List<Employee>>(employeeRequest);
                return response.Content;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<Employee> CreateEmployee(Employee employee)
        {
            // awsUserId loses every space, so "ab 12" becomes "ab12"; a null awsUserId stays null
            // through the ?. operator.
            var createEmployeeRequest = new CreateEmployeeRequest()
            {
                username = employee.username,
                name = employee.name,
                awsUserId = employee.awsUserId?.Replace(" ", ""),
                departmentId = employee.departmentId,
                scheduleTemplateId = employee.scheduleTemplateId,
                firstName = employee.firstName,
                lastName = employee.lastName,
                homeWorkcenterId = employee.homeWorkcenterId,
                employeeNumber = employee.employeeNumber,
                category = employee.category == null ? "" : employee.category,
                badgeNumber = employee.badgeNumber
            };
            try
            {
                // An exception thrown by AWSHelper.CreateUser after this dispatch also lands in
                // the catch, so the method returns null even though the employee request has
                // already completed.
                var createEmployeeResponse = await ApiClient.Dispatch<Employee>(createEmployeeRequest);

                // When there is a new user, that user then needs to be added to the user pool
                if (createEmployeeResponse != null && createEmployeeResponse.Content != null && createEmployeeResponse.Content.awsUserId != null)
                    await AWSHelper.CreateUser(createEmployeeResponse.Content.awsUserId);

                // A null response reaches this line only because the guard above skipped
                // CreateUser; reading Content then throws and the method returns null.
                return createEmployeeResponse.Content;
            }
            catch (Exception e)
            {
                return null;
            }
        }


        public async Task<Employee> UpdateEmployee(Employee employee)
        {
            // Mirrors the create request and adds userId, which identifies the record to update;
            // the same space stripping and category defaulting apply.
            var updateEmployeeRequest = new UpdateEmployeeRequest()
            {
                userId = employee.userId,
                username = employee.username,
                name = employee.name,
                awsUserId = employee.awsUserId?.Replace(" ", ""),
                departmentId = employee.departmentId,
                scheduleTemplateId = employee.scheduleTemplateId,
                firstName = employee.firstName,
                lastName = employee.lastName,
                homeWorkcenterId = employee.homeWorkcenterId,
                employeeNumber = employee.employeeNumber,
                category = employee.category == null ? "" : employee.category,
                badgeNumber = employee.badgeNumber
            };
            try
            {
                // As in CreateEmployee, CreateUser runs on the returned awsUserId after each
                // update that returns one, and a failure there also yields null.
                var updateEmployeeResponse = await ApiClient.Dispatch<Employee>(updateEmployeeRequest);

                // The saved user also needs to be added to the user pool
                if (updateEmployeeResponse != null && updateEmployeeResponse.Content != null && updateEmployeeResponse.Content.awsUserId != null)
                    await AWSHelper.CreateUser(updateEmployeeResponse.Content.awsUserId);

                return updateEmployeeResponse.Content;
            }
            catch (Exception e)
            {
                return null;
            }
        }


        public async Task<EmployeePhotoDto> AddEmployeeePhoto(EmployeePhoto photo)
        {
            var addEmployeePhotoRequest = new AddEmployeePhotoRequest()
            {
                employeeId = photo.employeeId,
                fileName = photo.filename,
                url = photo.url
            };
            try
            {
                var response = await ApiClient.Dispatch<EmployeePhotoDto>(addEmployeePhotoRequest);
                // Returns the server's photo record rather than the input, or null on failure.
                return response.Content;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<bool> DeleteEmployeePhoto(int photoId)
        {
            var deleteEmployeePhotoRequest = new DeleteEmployeePhotoRequest()
            {
                photoId = photoId
            };
            try
            {
                // The dispatched bool content is ignored; true means only that the dispatch
                // completed without throwing.
                await ApiClient.Dispatch<bool>(deleteEmployeePhotoRequest);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// GetWorkCenters, GetSchedules and GetDepartments follow the same shape: each sends a
        /// request with no parameters and returns its list content, or null on any exception.
        /// </summary>
        public async Task<List<WorkCenter>> GetWorkCenters()
        {
            var getWorkCenters = new WorkCentersRequest();
            try
            {
                var response = await ApiClient.Dispatch<List<WorkCenter>>(getWorkCenters);
                return response.Content;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<List<ScheduleTemplate>> GetSchedules()
        {
            var getSchedules = new SchedulesReqeust();
            try
            {
                var response = await ApiClient.Dispatch<List<ScheduleTemplate>>(getSchedules);
                return response.Content;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        public async Task<List<Department>> GetDepartments()
        {
            var getDepartment = new DepartmentsReqeust();
            try
            {
                var response = await ApiClient.Dispatch<List<Department>>(getDepartment);
                return response.Content;
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
