/*
 * Page that shows face recognition data for one employee as readable JSON. The constructor binds
 * the page to itself and starts Init, which queries the recognition collection for the employee's
 * faces, for all users and for recognised users, then logs in by the employee's recognition user
 * id. The results are serialized one after another into DataJson, and each change raises
 * PropertyChanged so the bound text updates as the sections are appended. The helper objects are
 * static and shared by every instance of the page.
 */
using Amazon.Rekognition.Model;
using ZenvoLix.Helpers;
using ZenvoLix.Models;
using ZenvoLix.Models.Dto;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace ZenvoLix.Views;

public partial class FacialDataInfo : ContentPage
{
    private static EmployeeHelper EmployeeHelper { get; set; } = new EmployeeHelper();
    private static AWSHelper AWSHelper { get; set; } = new AWSHelper();
    private static AccountHelper accountHelper { get; set; } = new AccountHelper();

    public Command AddPhotoCommand { get; set; }

    // Event for opening popup
    public Command OpenPhotoPopupCommand { get; set; }

    private Employee employee{get; set;}
    public Employee Employee
    {
        get { return employee; }
        set
        {
            employee = value;
            OnPropertyChanged(nameof(Employee));
        }
    }

    private string dataJson { get; set; }
    public string DataJson
    {
        get { return dataJson; }
        set
        {
            dataJson = value;
            OnPropertyChanged(nameof(DataJson));
        }
    }
    public FacialDataInfo(Employee employee)
	{
        this.IsBusy = true;
        // Employee is set before BindingContext and InitializeComponent so that the first binding
        // pass already sees it.
        this.Employee = employee;

        this.BindingContext = this;

        this.InitializeComponent();
        // Init is async void and is not awaited. The constructor goes on at Init's first await,
        // and Init sets IsBusy itself around the load.
        Init();

        this.IsBusy = false;

    }

    private async void Init()
    {
        this.IsBusy = true;

        // The four service calls run one after another, each awaiting the one before.
        var faces = await AWSHelper.ListUserFaces(Employee.awsUserId);

        var users = await AWSHelper.ListUsersInCollection();

        var res = await AWSHelper.RecognizeUsersInCollection();

        var _employee = await accountHelper.AWSLogin(Employee.awsUserId);

        var request = new Amazon.Rekognition.Model.Image()
        {
            Bytes = new MemoryStream(await new HttpClient().GetByteArrayAsync(Employee.employeePhotos.First().url))
        };

        // The plain assignment starts the text afresh, and the following += lines append sections
        // in a fixed order.
        DataJson = "\n\n Employee:\n\n" + JsonConvert.SerializeObject(_employee);
        DataJson += "\n\n Faces For User:\n\n" + JsonConvert.SerializeObject(faces);
        DataJson += "\n\n AWS Users In Collection Reconized:\n\n" + JsonConvert.SerializeObject(res);
        DataJson += "\n\n All AWS Users:\n\n" + JsonConvert.SerializeObject(users);

        this.IsBusy = false;
    }
}
